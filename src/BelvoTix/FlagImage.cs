/*
 * One flag choice in the flag picker. FlagPanel sets its sprite and flagPanel when it creates it.
 * Clicking hides that panel, saves the sprite name in PlayerPrefs under playerImagePrefKey and, if
 * a SplashUIController is on the UI object, reloads the same sprite onto its flag button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTix
{
    public class FlagImage : MonoBehaviourBase
    {
        public Image flagImage;
        [System.NonSerialized]public GameObject flagPanel;
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
              
        }

        /// <summary>
        /// 按钮点击时被调用
        /// </summary>
        public void ImageClick()
        {
            string last = flagImage.sprite.name;
            this.flagPanel.GetComponent<UIPanelBase>().Hide(false);
            Debug.Log(last);
            PlayerPrefs.SetString(GlobalManager.playerImagePrefKey, last);
            //更新按钮图片
            GameObject go = GameObject.Find("UI");
            if (go != null)
            {
                SplashUIController suc = go.GetComponent<SplashUIController>();
                if(suc != null)
                {
                    // The saved name resolves to the same sprite because FlagPanel loaded the
                    // choices from this Graphics/Flags folder.
                    suc.btnFlag.GetComponent<Image>().sprite = Resources.Load<Sprite>("Graphics/Flags/" + last);
                }
            }
        }

        public delegate void AsyncEventHandler(string a, string b, string c);

    }
}
