/*
 * Stand-in for the game's server machine: one program running the game server (GameServer) and the
 * web API (WebApi) on the ports the game calls. Option: --host (127.0.0.1). Tests can run it
 * in-process with Start and Stop.
 */
using System;
using System.Net;
using System.Threading;

public class ServerMachine
{
    public string Host = "127.0.0.1";
    private readonly GameServer game = new GameServer();
    private readonly WebApi api = new WebApi();

    public void Start()
    {
        game.Start(IPAddress.Parse(Host), 30001);
        api.Start(Host, 9003);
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
                default:
                    throw new ArgumentException("unknown option " + args[i]);
            }
        }
        server.Start();
        Console.WriteLine("Server listening on {0}:30001 (TCP and UDP), web API http://{0}:9003/api/", server.Host);
        Thread.Sleep(Timeout.Infinite);
    }
}
