/*
 * Shows the team match result and grants its rewards. CalculateResult hides all three result
 * panels, then compares the red and blue scores in the network room's custom properties. Based on
 * the local tank's camp, it shows one panel, sets the reward captions and calls GlobalManager to
 * change stars and level experience. Separately, ShowGoldRewardedAd plays a Unity Ads rewarded
 * video, and HandleShowResult pays adGoldCount a second time when the video finishes.
 */
using System;
using System.Collections;
using LitJson;
using RangerNet;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

namespace BelvoTix
{
    public class TeamSuccessPanel : MonoBehaviour    {
		/// <summary>
		/// Placement id used both for the readiness check and for Show, so one change here covers
		/// both calls.
		/// </summary>
		private const string RewardedPlacementId = "rewardedVideo";

        public Text txtSuccessResult;
        public Text txtFailureResult;
        public Text txtFairResult;

        public Text txtEnd;
        public Button btnCancel;
        private ControllerBase cb;




        public Text txtKill;
        public Text labGet;
        public Text labGetCount;


        public GameObject successPanel;
        public GameObject failurePanel;
        public GameObject fairPanel;

        void Awake()
        {
            // Requires a scene object named Controller that carries a ControllerBase.
            // GameObject.Find returns null otherwise, and this line throws.
            cb = GameObject.Find("Controller").GetComponent<ControllerBase>();
        }

        // Use this for initialization
        void Start()
        {
            btnCancel.transform.Find("Text").GetComponent<Text>().text = GameData.getText("12");
            txtEnd.text = GameData.getText("23");
            txtSuccessResult.text = GameData.getText("13");
            txtFailureResult.text = GameData.getText("14");
            txtFairResult.text = GameData.getText("18");

        }

        // Update is called once per frame
        void Update()
        {
        }



        public void CalculateResult()
        {
            // All three panels are hidden first so that only the branch taken below leaves one
            // visible. With no room, or no character or Tank, nothing is shown and nothing is
            // granted.
            successPanel.gameObject.SetActive(false);
            failurePanel.gameObject.SetActive(false);
            fairPanel.gameObject.SetActive(false);


            if (RangerNetwork.room != null)
            {
                Hashtable room = RangerNetwork.room.CustomProperties;

                // Both values are unboxed straight to int, so the room properties must hold these
                // keys as int values.
                var redScore = (int)room["TeamRed"];
                var blueScore = (int)room["TeamBlue"];



                // Unity's object truthiness is false for a missing or destroyed character.
                if (cb.character)
                {
                    var character = cb.character.GetComponent<Tank>();
                    if (character)
                    {
                        if (character.Camp == Camp.Red)
                        {
                            // Example for a red player: red 5 and blue 3 gives the success panel,
                            // one star, 20 experience and the caption X20. Red 3 and blue 5 gives
                            // minus one star, 10 experience and X10.
                            if (redScore > blueScore)
                            {
                                successPanel.gameObject.SetActive(true);
                                labGet.text = GameData.getText("35");

                                txtExpCount.text = "X" + 20.ToString();
                                GlobalManager.AddStar(1);
                                GlobalManager.AddLevelExperience(20);
                            }
                            else if (redScore < blueScore)
                            {

                                failurePanel.gameObject.SetActive(true);
                                GlobalManager.AddStar(-1);
                                labGet.text = GameData.getText("36");
                                txtExpCount.text = "X" + 10.ToString();

                                GlobalManager.AddLevelExperience(10);
                            }
                            else
                            {

                                // A draw gives 15 experience and leaves stars unchanged. It is the
                                // only outcome that writes X0 into labGetCount.
                                fairPanel.gameObject.SetActive(true);
                                labGet.text = GameData.getText("35");
                                labGetCount.text = "X" + "0";
                                txtExpCount.text = "X" + 15.ToString();

                                GlobalManager.AddLevelExperience(15);
                            }
                        }
                        else
                        {
                            if (redScore > blueScore)
                            {
                                failurePanel.gameObject.SetActive(true);
                                GlobalManager.AddStar(-1);
                                labGet.text = GameData.getText("36");
                                txtExpCount.text = "X" + 10.ToString();

                                GlobalManager.AddLevelExperience(10);
                            }
                            else if (redScore < blueScore)
                            {

                                successPanel.gameObject.SetActive(true);
                                GlobalManager.AddStar(1);
                                labGet.text = GameData.getText("35");
                                txtExpCount.text = "X" + 20.ToString();

                                GlobalManager.AddLevelExperience(20);
                            }
                            else
                            {

                                fairPanel.gameObject.SetActive(true);
                                labGet.text = GameData.getText("35");
                                labGetCount.text = "X" + "0";
                                txtExpCount.text = "X" + 15.ToString();

                                GlobalManager.AddLevelExperience(15);
                            }
                        }
                    }


                }
            }


            return;
        }

		/// <summary>
		/// Returns silently when the placement is not ready. On Finished, adGoldCount is added once
		/// more and the double button is hidden so it cannot be pressed again; skipped or failed
		/// views change nothing. Example: with adGoldCount 50, this adds 50 and the caption becomes
		/// X100.
		/// </summary>
		public void ShowGoldRewardedAd ()		{			if (!Advertisement.IsReady(RewardedPlacementId)) {				return;			}			var options = new ShowOptions {   resultCallback = HandleShowResult				};			Advertisement.Show(RewardedPlacementId, options);		}				private void HandleShowResult (ShowResult result)		{			if (result == ShowResult.Finished) {				GlobalManager.AddGold(adGoldCount);				doubleGoldButton.gameObject.SetActive(false);				txtGoldCount.text = "X" + (adGoldCount*2);			} else if (result == ShowResult.Skipped) {			} else if (result == ShowResult.Failed) {							}		}

        /// <summary>
        /// NonSerialized keeps adGoldCount out of the Inspector and scene data, so it stays 0
        /// unless code assigns it before the ad is shown.
        /// </summary>
        [NonSerialized]		public int adGoldCount;		public Button doubleGoldButton;		public Text txtGoldCount;		public Text txtExpCount;
    }}
