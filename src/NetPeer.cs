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
            Socket connecting = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            connecting.NoDelay = true;
            connecting.Connect(ip, port);
            received = new NetBuffer(true);
            socket = connecting;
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
        Socket current = socket;
        if (current == null)
        {
            return;
        }
        bool dropped = false;
        try
        {
            while (current.Poll(0, SelectMode.SelectRead))
            {
                int count = current.Receive(chunk);
                if (count == 0)
                {
                    dropped = true;
                    break;
                }
                received.Push(chunk, count);
            }
        }
        catch (Exception)
        {
            dropped = true;
        }

        ushort len;
        BinaryReader reader;
        while (socket == current && (reader = received.Extract(out len)) != null)
        {
            OnReceive(reader);
        }
        OnUpdate(deltaTime);
        if (dropped && socket == current)
        {
            Close();
            OnDisconnect();
        }
    }

    public void Close()
    {
        Socket closing = socket;
        socket = null;
        if (closing != null)
        {
            closing.Close();
        }
    }
}
