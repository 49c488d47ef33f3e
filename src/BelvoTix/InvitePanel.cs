using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 邀请好友面板
    /// </summary>
    public class InvitePanel : MonoBehaviour
    {
        public void InviteInit()
        {
        }
    }
}
