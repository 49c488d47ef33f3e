/*
 * Binary copies of RPC arguments and property tables (BinaryFormatter keeps the runtime types),
 * and re-parenting that keeps the child's local transform.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class GameUtility
{
    public static byte[] ObjectToBytes(object obj)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            new BinaryFormatter().Serialize(stream, obj);
            return stream.ToArray();
        }
    }

    public static object BytesToObject(byte[] bytes)
    {
        using (MemoryStream stream = new MemoryStream(bytes))
        {
            return new BinaryFormatter().Deserialize(stream);
        }
    }

    public static void Parent(Transform child, Transform parent)
    {
        child.SetParent(parent, false);
    }
}
