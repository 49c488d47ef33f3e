extern alias server;

using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

/// <summary>The server stand-in, in-process on a loopback address of its own; the game's API calls go there.</summary>
public sealed class Serving : IDisposable
{
    static int count;
    public readonly string Host = "127.77." + Process.GetCurrentProcess().Id % 200 + "." + ++count;
    readonly server::ServerMachine machine;

    public Serving()
    {
        machine = new server::ServerMachine { Host = Host };
        machine.Start();
        GlobalManager.serverHost = Host;
    }

    /// <summary>A bare client of the game server: sends CreateRoom (room 0) or JoinRoom and waits for the answer.</summary>
    public Socket Client(string user, int room = 0)
    {
        var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        socket.Connect(Host, 30001);
        var pack = NetPacket.Create(room == 0 ? UserMessage.CreateRoom : UserMessage.JoinRoom);
        pack.Push(user, Encoding.Unicode);
        if (room != 0)
        {
            pack.Push(room);
        }
        pack.Push(user, Encoding.Unicode);
        int size = (int)pack.Finish();
        socket.Send(pack.buffer, pack.offset, size - pack.offset, SocketFlags.None);
        pack.Release();
        socket.Receive(new byte[1024]);
        return socket;
    }

    public void Dispose()
    {
        machine.Stop();
    }
}

/// <summary>
/// A player process on a PlayerRun's data folder that runs on in about real time, as a phone does, while
/// the test gives it commands: the jobs that wait on the server or on another player wait for the screen.
/// A scene takes 0.2 s to load, as on a phone, so a player entering a match hears the other's spawns there.
/// </summary>
public sealed class Live : IDisposable
{
    readonly Process process;
    readonly StringBuilder output = new StringBuilder();
    readonly Thread frames;
    volatile bool quit;
    int seen;

    /// <summary>Starts the player on the run's data folder and takes it to the hub (after the start commands).</summary>
    public Live(PlayerRun run, string host, string start = "")
    {
        process = run.Start("--load 0.2 --server " + host);
        DataReceivedEventHandler add = (s, e) => { lock (output) output.AppendLine(e.Data); };
        process.OutputDataReceived += add;
        process.ErrorDataReceived += add;
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        Do(start + "\n" + PlayerRun.ToHub);
        frames = new Thread(() =>
        {
            try
            {
                for (; !quit; Thread.Sleep(50))
                {
                    Do("wait 0.05");
                }
            }
            catch (IOException)
            {
            }
        });
        frames.Start();
    }

    public string Text
    {
        get { lock (output) return output.ToString(); }
    }

    public void Do(string commands)
    {
        lock (process)
        {
            process.StandardInput.WriteLine(commands);
            process.StandardInput.Flush();
        }
    }

    /// <summary>Stops or resumes the player's process, as a phone that stalls for a while.</summary>
    public void Stall(bool stop)
    {
        Process.Start("kill", (stop ? "-STOP " : "-CONT ") + process.Id).WaitForExit();
    }

    /// <summary>Shows the screen until the output after the last match holds text; returns the output up to it.</summary>
    public string Until(string text, int seconds = 15)
    {
        for (var end = DateTime.Now.AddSeconds(seconds); ; Thread.Sleep(100))
        {
            var now = Text;
            int at = now.IndexOf(text, seen, StringComparison.Ordinal);
            if (at >= 0)
            {
                var part = now.Substring(seen, at + text.Length - seen);
                seen = at + text.Length;
                return part;
            }
            Assert.True(DateTime.Now < end && !now.Contains("Exception:"), "no " + text + " after:\n" + now.Substring(seen));
            Do("show");
        }
    }

    /// <summary>What the command (the screen or the world) prints now.</summary>
    public string Show(string command = "show")
    {
        Do(command + "\nwait 0");
        var t = Until("\n> wait 0\n");
        return t.Substring(t.LastIndexOf("> " + command + "\n", StringComparison.Ordinal));
    }

    public void Dispose()
    {
        quit = true;
        frames.Join();
        Do("quit");
        if (!process.WaitForExit(10000))
        {
            process.Kill();
        }
    }
}
