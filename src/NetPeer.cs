/*
 * A TCP client. Connect blocks (it runs on a worker thread); Update, on the main thread, reads what
 * has arrived, hands each whole message to OnReceive (the reader at its u16 len), calls OnUpdate,
 * and calls OnDisconnect once the server drops the link. Send and Close do nothing once closed.
 */
using System;
using System.IO;
using System.Net.Sockets;

public abstract class NetPeer
{
    private Socket socket;
    private NetBuffer received = new NetBuffer(true);
    private byte[] chunk = new byte[8192];

    protected abstract void OnReceive(BinaryReader reader);
    protected abstract void OnUpdate(float deltaTime);
    protected abstract void OnDisconnect();

    public bool Connect(string ip, int port)
    {
        try
        {
            Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            s.NoDelay = true;
            s.Connect(ip, port);
            received = new NetBuffer(true);
            socket = s;
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }

    public void Send(byte[] buf, int offset, int count)
    {
        try
        {
            if (socket != null)
            {
                socket.Send(buf, offset, count, SocketFlags.None);
            }
        }
        catch (Exception)
        {
            // A dropped link is found and reported by Update.
        }
    }

    public void Update(float deltaTime)
    {
        Socket s = socket;
        if (s == null)
        {
            return;
        }
        bool dropped = false;
        try
        {
            while (s.Poll(0, SelectMode.SelectRead))
            {
                int n = s.Receive(chunk);
                if (n == 0)
                {
                    dropped = true;
                    break;
                }
                received.Push(chunk, n);
            }
        }
        catch (Exception)
        {
            dropped = true;
        }

        ushort len;
        BinaryReader reader;
        while (socket == s && (reader = received.Extract(out len)) != null)
        {
            OnReceive(reader);
        }
        OnUpdate(deltaTime);
        if (dropped && socket == s)
        {
            Close();
            OnDisconnect();
        }
    }

    public void Close()
    {
        Socket s = socket;
        socket = null;
        if (s != null)
        {
            s.Close();
        }
    }
}
