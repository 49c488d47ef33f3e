/*
 * Drives the defence scene's interface: each frame it reads joystick input to move the player's
 * tank, and it also opens the settings panel and switches to the end-of-game canvas. At start it
 * finds the object named Controller to reach the player's tank, starts background music and shows
 * a guide tip after 1.5 seconds.
 */
using UnityEngine;
using RangerNet;
using UnityEngine.UI;
using CnControls;

namespace BelvoTix
{
    public class DefenseUIController : MonoBehaviourBase
    {
        ControllerBase cb;
        public SceneFader sceneFader;
        public GameObject defenseSuccessPanel;
        public GameObject setPanel;
        public AudioClip bgmClip;
        public GameObject gameEndUICanvas;
		// Use this for initialization
		void Start () {
			this.cb = GameObject.Find ("Controller").GetComponent<ControllerBase>();
            this.Invoke("ShowGuide", 1.5f);
            playBackGroundMusic(bgmClip);
        }

        public void ShowGuide()
        {
            this.ShowTips(GameData.getText("56"));
        }

        void Update()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    setPanel.GetComponent<UIPanelBase>().Show(true);
                }
            }
            // Input is read only while the controller has a live player tank.
            if (cb.character)
            {
                Vector3 dir = new Vector3(CnInputManager.GetAxis("Horizontal"), CnInputManager.GetAxis("Vertical"));
                Tank tank = cb.character.GetComponent<Tank>();
                // The small threshold treats tiny joystick readings as no input. The movement
                // indicator stretches with input strength: an input of length 1 gives an x scale
                // of 1.5.
                if (dir.sqrMagnitude > 0.001)
                {
                    tank.SenstiveMove(dir);
                    tank.movementImage.gameObject.SetActive(true);
                    tank.movementImage.transform.localScale = new Vector2(1 + dir.sqrMagnitude / 2, 1);
                }
                else
                {
                    tank.movementImage.gameObject.SetActive(false);
                    if (tank != null && tank.audioSource != null)
                    {
                        tank.audioSource.Stop();
                    }
                }
            }

        }

        public void ShowSetPanel()
        {
            this.setPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
        }
        
        public void ShowSuccessPanel()
        {
            // The in-game UI is hidden before the end canvas and the success panel are shown.
            this.gameObject.SetActive(false);
            gameEndUICanvas.SetActive(true);
            this.defenseSuccessPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
        }



    }

}
