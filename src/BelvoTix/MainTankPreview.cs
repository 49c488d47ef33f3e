/*
 * Shows or hides the preview; when shown, it asks the MainController on the object named
 * Controller to spawn the player's tank again.
 */
using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 主界面出战坦克预览：坦克工厂关闭后重新生成出战坦克
    /// </summary>
    public class MainTankPreview : MonoBehaviour
    {
        public void showPeview(bool show)
        {
            gameObject.SetActive(show);
            if (show)
            {
                GameObject.Find("Controller").GetComponent<MainController>().SpawPlayer();
            }
        }
    }
}
