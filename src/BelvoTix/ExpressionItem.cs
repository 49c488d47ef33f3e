/*
 * Sends the clicked emote. The sprite name of this item's Image is shown on the local player's
 * tank and sent by RPC to the other players, then the expression panel two levels up is closed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTix
{
    /// <summary>
    /// 表情列表
    /// </summary>
    public class ExpressionItem : MonoBehaviour
    {
        /// <summary>
        /// 按钮点击
        /// </summary>
        public void ExpressionButtonClick()
        {
            Sprite expr = transform.GetComponent<Image>().sprite;

            GameObject localPlayer = Tank.LocalPlayerInstance;
            if (localPlayer != null)
            {
                Tank playerTank = localPlayer.GetComponent<Tank>();
                if (playerTank != null)
                {
                    // The local call shows the emote at once, because the RPC goes only to others.
                    playerTank.ShowExpressionRPC(new object[] { expr.name });
                    playerTank.rangerView.RPC("ShowExpressionRPC", RangerNet.CustomTarget.Others, expr.name);
                }
            }
            transform.parent.parent.gameObject.SetActive(false);
        }
    }
}
