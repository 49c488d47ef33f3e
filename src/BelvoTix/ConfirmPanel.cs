/*
 * A reusable yes/no dialog. Callers set the title and content texts and the two delegate fields,
 * then call Show. Either button runs its delegate if one is set, then hides the dialog and plays
 * the click sound. The delegates stay assigned after closing, so a later Show reuses them unless
 * the caller replaces them.
 */
using BelvoTix;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace BelvoTix
{
    /// <summary>
    /// 确认对话框面板
    /// </summary>
    public class ConfirmPanel : MonoBehaviourBase
    {
        /// <summary>
        /// 面板
        /// </summary>
        public GameObject innerPanel;
        /// <summary>
        /// 标题
        /// </summary>
        public Text txtTitle;

        /// <summary>
        /// 内容
        /// </summary>
        public Text txtContent;

        //确认按钮
        public Button btnOK;
        //取消按钮
        public Button btnCancel;

        /// <summary>
        /// 可外部调用的事件结果处理器
        /// </summary>
        public ConfirmHandleDelegate okEventHandel;
        public ConfirmHandleDelegate cancelEventHandel;

        // Use this for initialization
        void Start()
        {
            // Only the OK button's label is localized here; the cancel label keeps its scene
            // value.
            btnOK.transform.Find("Text").GetComponent<Text>().text = GameData.getText("32");
        }

        /// <summary>
        /// 确认按钮点击事件
        /// </summary>
        public void OKClick()
        {
            if (okEventHandel != null)
            {
                // The delegate runs while the panel is still active, and the panel is hidden after
                // it returns.
                okEventHandel();
            }
            gameObject.SetActive(false);
            this.playSoundEffect("sound-ui-opera");
        }

        /// <summary>
        /// 取消按钮事件
        /// </summary>
        public void CancelClick()
        {
            if(cancelEventHandel != null)
            {
                cancelEventHandel();
            }
            gameObject.SetActive(false);
            this.playSoundEffect("sound-ui-opera");
        }

        /// <summary>
        /// 显示自身，同时播放相关特效。
        /// </summary>
        public void Show()
        {
            // Resetting the scale first makes each punch start from normal size, even if an
            // earlier punch was cut short.
            innerPanel.transform.localScale = Vector3.one;
            gameObject.SetActive(true);

            //震动效果
            innerPanel.transform.DOPunchScale(new Vector3(0.1f, 0.1f,0), 0.5f, 3, 1);
        }
    }
}
