using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 坦克预览模型
    /// </summary>
    public class TankDisplay : MonoBehaviour
    {
        public void SetTankColor(Color color)
        {
        }

        public void SetTankDecoration(DecorationData decorationData)
        {
        }

        public void DetachTankDecoration()
        {
        }
    }
}
