/*
 * Copies the whole screen into an RGB texture; ReadPixels reads the active render target, so the
 * result depends on when in the frame this is called.
 */
using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 游戏结束截图
    /// </summary>
    public class TankCapture : MonoBehaviour
    {
        [System.NonSerialized]
        public Texture2D capture;

        public void TakeCapture()
        {
            capture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            capture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            capture.Apply();
        }
    }
}
