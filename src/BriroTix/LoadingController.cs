/*
 * Chooses the route into a match when the loading scene opens, based on the
 * GlobalManager.modeCategory set before the scene change. Melee, Team and Royale show a matching
 * panel with an elapsed-time clock and connect to the network. They fall back to offline play when
 * the device has no internet or no connection is made within about 15 seconds. Defense, Training
 * and OffLine go straight to an offline scene, and Custom waits two seconds before reading the
 * mode from the current room. Cancel leaves the room or queue and returns to Main, and Update
 * turns an async scene load into a percentage that rises one point per frame.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using RangerNet;

namespace BriroTix
{
    public class LoadingController : BelvoTix.MonoBehaviourBase
    {
        /// <summary>
        /// Set by the loadScene coroutine; while it is null, Update shows no progress.
        /// </summary>
        AsyncOperation async;
        /// <summary>
        /// Displayed percentage, from 0 to 100, which trails the real load progress by at most one
        /// point per frame.
        /// </summary>
        uint _nowprocess = 0;

        public Image progressBar;
        public Text txtProcess;
        public GameObject image;
        public GameObject cancelButton;
        public Text txtKeepTime;

        /// <summary>
        /// True only in Custom mode, so Cancel leaves the room rather than a matchmaking queue.
        /// </summary>
        bool isCustomRoom;
        public Text timeCountText;
        public GameObject matchingPanel;
        public GameObject loadingPanel;
        public Text txtMachingFriendlyTips;
        public Text txtLoadingFriendlyTips;

        /// <summary>
        /// Seconds shown on the matching clock; reset to 0 by ShowMatching.
        /// </summary>
        private int startTime = 0;
        /// <summary>
        /// Seconds since Start, counted by KeepTimeInterval for the connection timeout.
        /// </summary>
        private int keepTime = 0;

        // Use this for initialization
        void Start()
        {
            // One random tip index fills both panels, so matching and loading show the same text;
            // the table needs at least one row, since Range(0, 0) returns 0.
            List<FriendlyTipsData> tipsData = GameData.getAllData<FriendlyTipsData>();
            int index = UnityEngine.Random.Range(0, tipsData.Count);
            txtMachingFriendlyTips.text = tipsData[index].Description;
            txtLoadingFriendlyTips.text = tipsData[index].Description;
            switch (GlobalManager.modeCategory)
            {
                case ModeCategory.Melee:
                    ShowMatching();
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        // With no network at all, matchmaking is skipped and Melee is played
                        // offline at once.
                        RangerNetwork.OffLine = true;
                        GlobalManager.loadScene("Melee");
                    }
                    else
                    {
                        RangerNetwork.Connect();
                    }
                    break;
                case ModeCategory.Team:
                    ShowMatching();
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        RangerNetwork.OffLine = true;
                        GlobalManager.loadScene("Team");
                    }
                    else
                    {
                        RangerNetwork.Connect();
                    }
                    break;
                case ModeCategory.Defense:
                    ShowLoading();
                    RangerNetwork.OffLine = true;
                    GlobalManager.loadScene("Defense");
                    break;
                case ModeCategory.Training:
                    ShowLoading();
                    RangerNetwork.OffLine = true;
                    GlobalManager.loadScene("Training");
                    break;
                case ModeCategory.OffLine:
                    ShowLoading();
                    RangerNetwork.OffLine = true;
                    // OffLine is played as Melee, loading whatever scene name was stored in
                    // loadingSceneName before this scene opened.
                    GlobalManager.modeCategory = ModeCategory.Melee;
                    GlobalManager.loadScene(GlobalManager.loadingSceneName);
                    break;
                case ModeCategory.Custom:
                    ShowLoading();
                    isCustomRoom = true;
                    // Waits two seconds before DelayLoadingCustom reads the room's mode.
                    Invoke("DelayLoadingCustom", 2f);
                    break;
                case ModeCategory.Royale:
                    ShowMatching();
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {

                        RangerNetwork.OffLine = true;
                        GlobalManager.loadScene("Royale");
                    }
                    else
                    {
                        RangerNetwork.Connect();
                    }
                    break;
            }

            // Runs in every mode: past the limit it disconnects and sets OffLine whenever the
            // network is unconnected, but it loads a scene only for Melee, Team or Royale.
            InvokeRepeating("KeepTimeInterval", 0, 1);
        }

        void ShowMatching()
        {
            loadingPanel.SetActive(false);
            matchingPanel.SetActive(true);
            startTime = 0;
            // The clock increments before drawing, so the first tick at time zero already shows
            // 00:01.
            InvokeRepeating("ShowLastTime", 0, 1);
        }

        void ShowLastTime()
        {
            startTime++;
            // Formats the seconds as mm:ss; for example, 75 seconds gives 01:15.
            timeCountText.text = (startTime / 60).ToString("d2") + ":" + (startTime % 60).ToString("d2");
        }

        void ShowLoading()
        {
            matchingPanel.SetActive(false);
            loadingPanel.SetActive(true);
        }

        void KeepTimeInterval()
        {
            keepTime += 1;
            // The first call runs at time zero and raises keepTime to 1, so the check first passes
            // on the sixteenth call, about 15 seconds after Start.
            if (keepTime > 15 && !RangerNetwork.Connected)
            {
                RangerNetwork.DisConnect();
                RangerNetwork.OffLine = true;
                if (GlobalManager.modeCategory == ModeCategory.Melee)
                {
                    GlobalManager.loadScene("Melee");
                }
                if (GlobalManager.modeCategory == ModeCategory.Team)
                {
                    GlobalManager.loadScene("Team");
                }
                if (GlobalManager.modeCategory == ModeCategory.Royale)
                {
                    GlobalManager.loadScene("Royale");
                }

            }
        }

        void DelayLoadingCustom()
        {
            // With no room nothing loads; only Melee or Team stored under ROOM_CUSTOM_MODE lead to
            // a scene, and any other value leaves the loading panel up.
            if (RangerNetwork.room != null)
            {
                Hashtable customProperties = RangerNetwork.room.CustomProperties;
                if (customProperties != null && customProperties[GlobalManager.ROOM_CUSTOM_MODE] != null)
                {
                    ModeCategory category = (ModeCategory)customProperties[GlobalManager.ROOM_CUSTOM_MODE];
                    if (category == ModeCategory.Melee)
                    {
                        // modeCategory is replaced with the room's mode, so the battle scene sees
                        // that mode instead of Custom.
                        GlobalManager.modeCategory = ModeCategory.Melee;
                        GlobalManager.loadScene("Melee");
                    }
                    else if (category == ModeCategory.Team)
                    {
                        GlobalManager.modeCategory = ModeCategory.Team;
                        GlobalManager.loadScene("Team");
                    }
                }

            }
        }

        public void CancelButtonClick()
        {
            // A custom room is left first; otherwise a queued Melee, Team or Royale match is
            // abandoned before returning to Main.
            if (isCustomRoom)
            {
                RangerNetwork.LeaveRoom();
            }
            else if (GlobalManager.modeCategory == ModeCategory.Melee || GlobalManager.modeCategory == ModeCategory.Team || GlobalManager.modeCategory == ModeCategory.Royale)
            {
                RangerNetwork.LeaveQueue();
            }
            SceneManager.LoadScene("Main");

            playSoundEffect("sound-ui-opera");
        }
        IEnumerator loadScene()
        {
            async = SceneManager.LoadSceneAsync(GlobalManager.loadingSceneName);
            // 不允许场景在完成SetActive(true)前激活
            async.allowSceneActivation = false;
            // Yielding the operation keeps the coroutine alive until loading ends; with activation
            // held back, that happens only after Update allows activation.
            yield return async;
        }

        void Update()
        {
            if (async != null)
            {
                Debug.Log(async.progress * 100);
                uint tmpprocess = 0;
                // While activation is held back, progress stops at 0.9, so any value from 0.9
                // upward is treated as complete and mapped to 100.
                if (async.progress < 0.9f)
                {
                    // For example, progress 0.45 gives a target of 45.
                    tmpprocess = (uint)(async.progress * 100);
                }
                else
                {
                    tmpprocess = 100;
                }
                if (_nowprocess < tmpprocess)
                {
                    // Moves one point per frame toward the target, so the bar fills smoothly even
                    // when progress jumps.
                    _nowprocess += 1;
                }
                txtProcess.text = "Loading " + _nowprocess.ToString() + "%";
                if (_nowprocess == 100)
                {
                    // Activation is allowed only once the display reaches 100, so the bar finishes
                    // before the scene switches.
                    async.allowSceneActivation = true;
                }
            }
        }
    }
}
