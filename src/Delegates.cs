/*
 * Handler shapes of the networking layer: a message handler reads its body from the reader.
 */
using System.IO;

public static class Delegates
{
    public delegate void Message(BinaryReader reader);
    public delegate void Void();
}
