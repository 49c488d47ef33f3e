/*
 * Cuts received bytes into whole messages, [u16 len][u16 id][body] with len counting the whole
 * message. A stream buffer keeps a partial message for the next Push; a datagram buffer keeps only
 * the whole messages of each datagram. Callers lock it when threads share it.
 */
using System;
using System.IO;

public class NetBuffer
{
    private byte[] data = new byte[8192];
    private int count;
    private bool stream;

    public NetBuffer(bool stream)
    {
        this.stream = stream;
    }

    public void Push(byte[] bytes, int length)
    {
        if (!stream)
        {
            int whole = 0;
            while (whole + 4 <= length)
            {
                int next = MessageLength(bytes, whole);
                if (next < 4 || whole + next > length)
                {
                    break;
                }
                whole += next;
            }
            length = whole;
        }
        if (count + length > data.Length)
        {
            Array.Resize(ref data, Math.Max(data.Length * 2, count + length));
        }
        Buffer.BlockCopy(bytes, 0, data, count, length);
        count += length;
    }

    /// <summary>
    /// The next whole message, read from its u16 len, or null when none is complete.
    /// </summary>
    public BinaryReader Extract(out ushort len)
    {
        len = 0;
        if (count < 4 || MessageLength(data, 0) < 4 || MessageLength(data, 0) > count)
        {
            return null;
        }
        len = MessageLength(data, 0);
        byte[] message = new byte[len];
        Buffer.BlockCopy(data, 0, message, 0, len);
        count -= len;
        Buffer.BlockCopy(data, len, data, 0, count);
        return new BinaryReader(new MemoryStream(message));
    }

    private static ushort MessageLength(byte[] bytes, int at)
    {
        return (ushort)(bytes[at] | bytes[at + 1] << 8);
    }
}
