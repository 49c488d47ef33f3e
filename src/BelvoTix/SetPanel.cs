/*
 * In-room settings panel. Start fills the title, button labels and tip from localized text. Return
 * leaves the network room and fades back to the Main scene, while CloseClick only hides the panel;
 * both play the UI sound.
 */
using UnityEngine;
using UnityEngine.UI;
using BelvoTix;
using RangerNet;

namespace BelvoTix
{
    /// <summary>
    /// V2.1.0 设置面板
    /// </summary>
    public class SetPanel : MonoBehaviourBase
    {
        public Text txtTitle;
        public GameObject btnCancel;
        public GameObject btnClose;

        public SceneFader sceneFader;

        public Text txtTips;
        // Use this for initialization
        void Start()
        {
            txtTitle.text = GameData.getText("04");
            btnCancel.transform.Find("Text").GetComponent<Text>().text = GameData.getText("12");
            btnClose.transform.Find("Text").GetComponent<Text>().text = GameData.getText("63");
            txtTips.text = GameData.getText("106");
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void Return()
        {
            // The room is left before the fade starts, so the player is already out of the room
            // while the screen fades.
            RangerNetwork.LeaveRoom();
            sceneFader.FadeTo("Main");
            playSoundEffect("sound-ui-opera");
        }

        /// <summary>
        /// 关闭面板
        /// </summary>
        public void CloseClick()
        {
            gameObject.SetActive(false);
            playSoundEffect("sound-ui-opera");
        }

    }
}
