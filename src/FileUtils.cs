/*
 * Writes text to a file, first creating any missing folders on its path.
 */
using System.IO;

public static class FileUtils
{
    /// <summary>
    /// 写文件，目录不存在时创建
    /// </summary>
    public static void writeFile(string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }
}
