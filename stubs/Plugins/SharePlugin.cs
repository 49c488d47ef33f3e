// Stand-in for the game's Android share plugin (reached through AndroidJavaClass), written from the game's
// callers: the image is written to <persistentDataPath>/shared instead of being shared.
using System.IO;
using UnityEngine;

namespace com.belvotix.tankbattle2
{
    public class MyPluginClass
    {
        public static MyPluginClass GetInstance(string goName)
        {
            return new MyPluginClass();
        }

        public void ShareImage(int scene, byte[] png, byte[] thumb)
        {
            var dir = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "shared")).FullName;
            int n = 1;
            while (File.Exists(Path.Combine(dir, "share-" + n + ".png")))
            {
                n++;
            }
            var file = Path.Combine(dir, "share-" + n + ".png");
            File.WriteAllBytes(file, png);
            Debug.Log("ShareImage " + scene + " " + file);
        }
    }
}
