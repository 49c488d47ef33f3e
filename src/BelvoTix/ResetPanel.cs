/*
 * Sets its info and button text from localized strings. On the reset click it hides itself and
 * asks the ControllerBase on the scene object named Controller to reset the player; if either is
 * missing, the click only hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTix
{
    public class ResetPanel : MonoBehaviour
    {
        public Text txtInfo;
        public Button btnResurrection;
        // Use this for initialization
        void Start()
        {
            txtInfo.text = GameData.getText("16");
            btnResurrection.transform.Find("Text").GetComponent<Text>().text = GameData.getText("17");
        }

        public void ResetButtonClick()
        {
            this.gameObject.SetActive(false);
            GameObject go = GameObject.Find("Controller");
            if (go != null)
            {
                ControllerBase cb = go.GetComponent<ControllerBase>();
                if (cb != null)
                {
                    cb.ResetPlayer();
                }
            }
        }
    }
}
