using System.Security.Cryptography;
using System.Text;

public static class EncryptUtils
{
    /// <summary>
    /// MD5 of the UTF-8 bytes as lowercase hex
    /// </summary>
    public static string MD5Encrypt(string text)
    {
        using (MD5 md5 = MD5.Create())
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
