/*
 * Strings on the wire, UTF-16LE: a variable one as [u16 byte count][bytes] (NetPacket.Push(s,
 * Encoding.Unicode)), and a fixed field of n chars (2n bytes) padded with \0.
 */
using System.IO;
using System.Text;

public static class BinaryReaderExtensions
{
    public static string ReadUnicodeString(this BinaryReader br)
    {
        return Encoding.Unicode.GetString(br.ReadBytes(br.ReadUInt16()));
    }

    public static string ReadUnicodeLengthString(this BinaryReader br, int n)
    {
        return Encoding.Unicode.GetString(br.ReadBytes(n * 2)).TrimEnd('\0');
    }
}
