using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 游戏结束截图
    /// </summary>
    public class TankCapture : MonoBehaviour
    {
        public void TakeCapture()
        {
        }
    }
}
