using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 主界面出战坦克预览
    /// </summary>
    public class MainTankPreview : MonoBehaviour
    {
        public void showPeview(bool show)
        {
        }
    }
}
