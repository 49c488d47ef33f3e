/*
 * Base for UI panels that appear with a punch-scale animation and a sound and hide with the same
 * sound. While a panel is shown, it turns off the main camera's CameraManager input, and hiding
 * turns it back on. As a result, hiding one panel re-enables camera movement even if another panel
 * is still open.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
namespace BelvoTix
{
    public class UIPanelBase : MonoBehaviourBase
    {

        private bool isShowing;
        private CanvasGroup canvasGroup;
        private bool isShown;

        //是否可以关闭
        public bool CanBeClose;

        // Use this for initialization
        void Start()
        {
            isShowing = false;
            // When CanBeClose is set, a child named CloseButton that has a Button gets a listener
            // that hides the panel; if the child or the Button is missing, this step is skipped.
            if (CanBeClose)
            {
                Transform closeButton = transform.Find("CloseButton");
                if (closeButton != null)
                {
                    Button btnClose = closeButton.GetComponent<Button>();
                    if (btnClose != null)
                    {
                        btnClose.onClick.AddListener(delegate ()
                        {
                            Hide(true);
                        });
                    }
                }
            }
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// 显示
        /// </summary>
        /// <param name="useAnimation"></param>
        public virtual void Show(bool useAnimation = true)
        {
            // Camera.main must exist here and in Hide.
            CameraManager cameraManager = Camera.main.GetComponent<CameraManager>();
            if (cameraManager != null)
            {
                cameraManager.NeedCameraMove = false;
            }
            gameObject.SetActive(true);
            // isShowing blocks a second punch while one is still running, and the OnComplete
            // callback clears it.
            if (useAnimation && !isShowing)
            {
                isShowing = true;
                transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0), 0.5f, 3, 1f).OnComplete(delegate ()
                {
                    isShowing = false;
                });
            }
            isShown = true;
            playSoundEffect("sound-ui-opera");
        }

        /// <summary>
        /// 隐藏
        /// </summary>
        /// <param name="useAnimation"></param>
        public void Hide(bool useAnimation = false)
        {
            // 关闭活动菜单的 CloudPanel
            GameObject cloudPanel = GameObject.Find("UI/CloudPanel");
            // Every panel that hides also deactivates the object at path UI/CloudPanel.
            if (cloudPanel != null)
            {
                cloudPanel.SetActive(false);
            }

            CameraManager cameraManager = Camera.main.GetComponent<CameraManager>();
            if (cameraManager != null)
            {
                cameraManager.NeedCameraMove = true;
            }
            gameObject.SetActive(false);
            playSoundEffect("sound-ui-opera");
        }


    }
}
