using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// Static front for the tips and confirm dialog of the MonoBehaviourBase on the object named UI.
    /// </summary>
    public static class TipsUtils
    {
        public static void ShowTips(string text)
        {
            MonoBehaviourBase ui = FindUI();
            if (ui != null)
            {
                ui.ShowTips(text);
            }
        }

        public static void ShowConifrmPanel(string content, ConfirmHandleDelegate okEventHanel, ConfirmHandleDelegate cancelEventHanel, bool canClose)
        {
            MonoBehaviourBase ui = FindUI();
            if (ui != null)
            {
                ui.ShowConifrmPanel(content, okEventHanel, cancelEventHanel, canClose);
            }
        }

        private static MonoBehaviourBase FindUI()
        {
            GameObject ui = GameObject.Find("UI");
            return ui != null ? ui.GetComponent<MonoBehaviourBase>() : null;
        }
    }
}
