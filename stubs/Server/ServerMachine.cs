/*
 * Stand-in for the game's server machine: one program running the game server (GameServer) and the
 * web API (WebApi). Options: --host (127.0.0.1), --port (30001, TCP and UDP), --api-port (9003).
 * Tests can run it in-process with Start and Stop.
 */
using System;
using System.Net;
using System.Threading;

public class ServerMachine
{
    public string Host = "127.0.0.1";
    public int Port = 30001;
    public int ApiPort = 9003;
    private readonly GameServer game = new GameServer();
    private readonly WebApi api = new WebApi();

    public void Start()
    {
        game.Start(IPAddress.Parse(Host), Port);
        api.Start(Host, ApiPort);
    }

    public void Stop()
    {
        api.Stop();
        game.Stop();
    }

    public static void Main(string[] args)
    {
        ServerMachine server = new ServerMachine();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--host":
                    server.Host = args[i + 1];
                    break;
                case "--port":
                    server.Port = int.Parse(args[i + 1]);
                    break;
                case "--api-port":
                    server.ApiPort = int.Parse(args[i + 1]);
                    break;
                default:
                    throw new ArgumentException("unknown option " + args[i]);
            }
        }
        server.Start();
        Console.WriteLine("Server listening on {0}:{1} (TCP and UDP), web API http://{0}:{2}/api/", server.Host, server.Port, server.ApiPort);
        Thread.Sleep(Timeout.Infinite);
    }
}
