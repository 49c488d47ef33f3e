/*
 * An outgoing message, taken from a pool by Create and given back by Release. Layout, little-endian
 * as a BinaryWriter writes: [i32 UDP session][u16 len][u16 id][body]. len sits at offset and counts
 * from there to the end; TCP sends from offset, UDP from 0 with the session filled in.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class NetPacket
{
    private static readonly Stack<NetPacket> pool = new Stack<NetPacket>();

    public byte[] buffer = new byte[256];
    public int offset = 4;
    public bool udp;
    private int position;
    private int size;

    public static NetPacket Create(UserMessage id, bool udp = false)
    {
        NetPacket pack;
        lock (pool)
        {
            pack = pool.Count > 0 ? pool.Pop() : new NetPacket();
        }
        pack.udp = udp;
        pack.position = 0;
        pack.size = 0;
        pack.Push(0);
        pack.Push((ushort)0);
        pack.Push((ushort)id);
        return pack;
    }

    public void Push(short value)
    {
        Write((ulong)value, 2);
    }

    public void Push(ushort value)
    {
        Write(value, 2);
    }

    public void Push(int value)
    {
        Write((ulong)value, 4);
    }

    public void Push(long value)
    {
        Write((ulong)value, 8);
    }

    public void Push(float value)
    {
        Push(BitConverter.ToInt32(BitConverter.GetBytes(value), 0));
    }

    /// <summary>
    /// Raw bytes with no length; callers push the length first.
    /// </summary>
    public void Push(byte[] bytes)
    {
        Reserve(bytes.Length);
        Buffer.BlockCopy(bytes, 0, buffer, position, bytes.Length);
        Advance(bytes.Length);
    }

    /// <summary>
    /// [u16 byte count][bytes], read back by ReadUnicodeString when the encoding is Unicode.
    /// </summary>
    public void Push(string value, Encoding encoding)
    {
        byte[] bytes = encoding.GetBytes(value ?? string.Empty);
        Push((ushort)bytes.Length);
        Push(bytes);
    }

    /// <summary>
    /// Writes len and returns the total size, session included.
    /// </summary>
    public int Finish()
    {
        int end = position;
        Seek(offset);
        Push((ushort)(size - offset));
        Seek(end);
        return size;
    }

    public void Seek(int pos)
    {
        position = pos;
    }

    public void Release()
    {
        lock (pool)
        {
            pool.Push(this);
        }
    }

    private void Write(ulong value, int count)
    {
        Reserve(count);
        for (int i = 0; i < count; i++)
        {
            buffer[position + i] = (byte)(value >> (8 * i));
        }
        Advance(count);
    }

    private void Reserve(int count)
    {
        if (position + count > buffer.Length)
        {
            Array.Resize(ref buffer, Math.Max(buffer.Length * 2, position + count));
        }
    }

    private void Advance(int count)
    {
        position += count;
        size = Math.Max(size, position);
    }
}
