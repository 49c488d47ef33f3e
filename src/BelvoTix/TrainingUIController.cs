/*
 * Training-scene UI. It shows the title text and the first mission hand, and passes joystick input
 * to the player's tank as the team HUD does. It also offers the settings panel and a cancel that
 * returns to Main. Mission hands are switched on one at a time by index, and ClealMissionComplete
 * hides all of them along with the title.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RangerNet;


namespace BelvoTix
{
    public class TrainingUIController : MonoBehaviourBase
    {
        public SceneFader sceneFader;

        /// <summary>
        /// Found by name in Start. Update reads its character field, the tank spawned by
        /// TrainingController.
        /// </summary>
        private ControllerBase cb;
        public GameObject setPanel;
        public Text txtTitle;

        public List<GameObject> missionHands = new List<GameObject>();
        void Start()
        {
            this.txtTitle.text = GameData.getText("38");
            this.ShowMissionHand(0);

            cb = GameObject.Find("Controller").GetComponent<ControllerBase>();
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

            if (cb.character)
            {
                Vector3 moveVector = new Vector3(CnControls.CnInputManager.GetAxis("Horizontal"), CnControls.CnInputManager.GetAxis("Vertical"));
                Tank pc = cb.character.GetComponent<Tank>();
                // Below a squared magnitude of 0.001 the indicator hides and the tank's audio
                // stops. Above it, the indicator stretches along x by half the squared magnitude.
                if (moveVector.sqrMagnitude > 0.001f)
                {
                    pc.SenstiveMove(moveVector);
                    pc.movementImage.gameObject.SetActive(true);
                    pc.movementImage.transform.localScale = new Vector2(1 + moveVector.sqrMagnitude / 2, 1);
                }
                else
                {
                    pc.movementImage.gameObject.SetActive(false);
                    if (pc != null && pc.audioSource != null)
                    {
                        pc.audioSource.Stop();
                    }
                }
            }
        }



        public void CancelButtonClick()
        {
            RangerNetwork.player.SetScore(0);
            sceneFader.FadeTo("Main");
        }


        public void ShowSetPanel()
        {
            setPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
        }

        //清除所有任务完成时候的多余元素
        public void ClealMissionComplete()
        {
            this.txtTitle.text = string.Empty;
            foreach (GameObject go in this.missionHands)
            {
                go.SetActive(false);
            }
        }

        public void ShowMissionHand(int missionIndex)
        {
            // Switches on only the indexed hand and leaves the others as they are. The index must
            // lie within missionHands.
            missionHands[missionIndex].SetActive(true);
        }
    }
}
