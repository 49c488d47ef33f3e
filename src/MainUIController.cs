/*
 * Runs the main menu. On Start it fills in the player's name, level, rank tier, gold and
 * experience bar from GlobalManager's user data, slides the mode buttons in, and creates a
 * persistent NetManager if none exists. Two one-second timers manage a rewarded gold ad that may
 * be watched once per 600 seconds: ADHandle sets the countdown, AdsTimeDown draws it, and
 * HandleShowResult pays out gold when an ad finishes. Opening the rank panel may first sync the
 * user to the server on a worker thread, whose result Update picks up through the volatile isDone
 * flag. The mode buttons store the mode and scene name in GlobalManager and fade to the Loading
 * scene, which reads them.
 */
using LitJson;
using BelvoTix;
using RangerNet;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class MainUIController : BelvoTix.MonoBehaviourBase
{

    /// <summary>
    /// Minimum seconds between two gold reward ads, measured from the AdsTime saved in user data.
    /// </summary>
    const int AD_INTERVAL_TIME = 600; //秒

    public AudioClip bgmClip;
    public SceneFader sceneFader;
    public GameObject mainSetPanel;
    public GameObject tankFactoryPanel;
    public GameObject rankPanel;
    public GameObject loadingPanel;
    public Text labRank;
    public Image iconRank;
    public Image iconRankStar;
    public GameObject verInvitePanel;
    public GameObject invitePanel;
    public GameObject runePanel;
    public GameObject achievmentPanel;
    public Text txtName;
    public Text txtLevel;
    public Text txtGold;
    public GameObject btnAds;
    public Button btnGoldAds;
    public Text txtAdTime;
    public Button btnVer;
    public Button btnInvite;
    const string RewardedPlacementId = "rewardedVideo";
    private ShowADCategory adCategory;
    public Image progressImage;

    public Text labDefenseTips;
    public Text labTeamTips;
    public Text labRoyaleTips;

    /// <summary>
    /// Set once ADHandle has found an ad ready and set up the button; while it is false, ADHandle
    /// retries every second.
    /// </summary>
    bool isShowedAd = false;
    private int RemainingSecond = 0; //倒计时 秒数
    /// <summary>
    /// Starts true with RemainingSecond at 0, so unless ADHandle sets a countdown first, the first
    /// AdsTimeDown tick drops to -1, clears the text and enables the button.
    /// </summary>
    private bool IsStartADTime = true;    //开始倒计时 
    /// <summary>
    /// Written by UpdateUser on a worker thread and read in Update on the main thread; volatile
    /// makes the earlier write to createUserResult visible once isDone reads true.
    /// </summary>
    volatile bool isDone = false;
    bool createUserResult;
    public GameObject previewPanel;
    public GameObject tank1Obj;
    public GameObject trainButton;
    public GameObject defenseButton;
    public GameObject teamButton;
    public GameObject royaleButton;
    public GameObject bottomPanel;
    public GameObject customRoomPanel;
    public GameObject joinRoomPanel;
    public GameObject customSelectPanel;
    public GameObject defenseModeTip;
    public GameObject teamModeTip;
    public GameObject royaleModeTip;
    // Use this for initialization
    void Start()
    {
        UserData userdata = GlobalManager.getUserData();
        GlobalManager.language = (Language)userdata.Language;

        if (txtName != null)
        {
            txtName.text = userdata.Name;
            txtLevel.text = "Lv" + userdata.Level.ToString();
        }
        InitUserInfo();

        // The free gold button appears only once AdsShowCount reaches 4; the count is reset to 0
        // after the ad is used or declined.
        if (Advertisement.IsReady(RewardedPlacementId) && userdata.AdsShowCount >= 4)
        {
            btnAds.gameObject.SetActive(true);
        }

        List<TankData> tankDatas = GameData.getAllData<TankData>();
        playBackGroundMusic(bgmClip);

        if (userdata.IsInvitationVerification == 1)
        {
            btnVer.gameObject.SetActive(false);
        }
        else
            btnVer.gameObject.SetActive(true);
        // Hidden until ADHandle sees an ad ready; ADHandle starts at once and AdsTimeDown one
        // second later, so the countdown is set before its first tick.
        btnGoldAds.gameObject.SetActive(false);
        InvokeRepeating("ADHandle", 0, 1);
        InvokeRepeating("AdsTimeDown", 1, 1);

        // The buttons slide from x 1207 to 634 with delays of 0, 0.2 and 0.4 seconds, so they
        // arrive one after another.
        AnimSystem.UguiMove(trainButton, new Vector3(1207, 233, 0), new Vector3(634, 233, 0), 0.5f, 0);
        AnimSystem.UguiMove(teamButton, new Vector3(1207, 2, 0), new Vector3(634, 2, 0), 0.5f, 0.2f);
        AnimSystem.UguiMove(royaleButton, new Vector3(1207, -228.76f, 0), new Vector3(634, -228.76f, 0), 0.5f, 0.4f);

        AnimSystem.UguiMove(bottomPanel, new Vector3(0, -140, 0), new Vector3(0, 0, 0), 0.5f, 0f, InterpType.Default, false);

        AnimSystem.UguiMove(tank1Obj, new Vector3(-300, 83, 0), new Vector3(-83, 83, 0), 0.5f, 0f, InterpType.OutQuart, false);

        showLevelProgress();

        // The Team and Royale tips stay visible below levels 5 and 10.
        teamModeTip.SetActive(userdata.Level < 5);
        royaleModeTip.SetActive(userdata.Level < 10);
        GameObject net = GameObject.FindGameObjectWithTag("NetManager");
        // NetManager survives scene loads, so it is created only when no object tagged NetManager
        // exists, which avoids duplicates when returning to the menu.
        if (net == null)
        {
            var prefab = Resources.Load<GameObject>("NetManager");
            GameObject pNet = GameObject.Instantiate(prefab);
            GameObject.DontDestroyOnLoad(pNet);
        }
        RangerNetwork.userID = SystemInfo.deviceUniqueIdentifier;
        RangerHandle.isInBattleScene = false;
    }
    void showLevelProgress()
    {
        UserData userdata = GlobalManager.getUserData();
        int nowLevel = userdata.Level;
        int width = 600;
        int height = 32;
        // Level 30 shows a full bar without looking up a grade row.
        if (nowLevel == 30)
        {
            progressImage.rectTransform.sizeDelta = new Vector2(width, height);
        }
        else
        {
            List<GradeData> gradesData = GameData.getAllData<GradeData>();
            GradeData thatLevel = gradesData.First(g => g.Level == nowLevel);
            int totalNum = thatLevel.Experience;
            int currentNum = userdata.Experience;
            // Experience is divided by the current level's required Experience; for example, 150
            // of 600 gives 0.25 and a bar 150 wide.
            float percent = (float)currentNum / (float)totalNum;
            progressImage.rectTransform.sizeDelta = new Vector2(width * percent, height);
        }
    }


    void ADHandle()
    {
        if (!isShowedAd)
        {
            // Any exception here, such as an AdsTime string that DateTime.Parse cannot read, is
            // swallowed and isShowedAd stays false, so the next tick tries again.
            try
            {
                if (Advertisement.IsReady(RewardedPlacementId))
                {
                    btnGoldAds.gameObject.SetActive(true);
                    UserData userdata = GlobalManager.getUserData();
                    DateTime adsTime = DateTime.Parse(userdata.AdsTime);
                    DateTime currTime = System.DateTime.Now;
                    // Example: an ad watched 100 seconds ago gives RemainingSecond 500, the button
                    // stays disabled, and the next tick shows 08:19.
                    int totalSeconds = (int)(currTime - adsTime).TotalSeconds;
                    if (totalSeconds < AD_INTERVAL_TIME)
                    {
                        IsStartADTime = true;
                        btnGoldAds.enabled = false;
                        RemainingSecond = AD_INTERVAL_TIME - totalSeconds;
                    }
                    else
                    {
                        IsStartADTime = false;
                        btnGoldAds.enabled = true;
                        txtAdTime.text = string.Empty;
                    }
                    // Set only when an ad was ready, so later ticks skip this block until
                    // HandleShowResult clears the flag.
                    isShowedAd = true;
                }
                else
                {
                    btnGoldAds.gameObject.SetActive(false);
                    txtAdTime.text = string.Empty;
                }
            }
            catch (Exception)
            {

            }

        }

    }

    private void AdsTimeDown()
    {
        if (IsStartADTime)
        {
            // Decrements before drawing; reaching zero or below ends the countdown and enables the
            // button.
            RemainingSecond--;
            if (RemainingSecond > 0)
            {
                int minutes = RemainingSecond / 60;
                int seconds = RemainingSecond % 60;
                txtAdTime.text = string.Format("{0}:{1}", string.Format("{0:D2}", minutes), string.Format("{0:D2}", seconds));
            }
            else
            {
                IsStartADTime = false;
                txtAdTime.text = string.Empty;
                btnGoldAds.enabled = true;
            }

        }
    }


    public void InitUserInfo()
    {
        UserData userdata = GlobalManager.getUserData();
        int rank = userdata.Rank;
        List<LadderLevelData> ranks = GameData.getAllData<LadderLevelData>();
        LadderLevelData nowRank = new LadderLevelData();
        int subRank = 0;
        int starNum = 0;
        // Expects the ranks ordered by ascending Rank: each tier covers values up to the next
        // tier's Rank, and the last tier has no upper bound.
        for (int i = 0; i < ranks.Count; i++)
        {
            if (i != ranks.Count - 1)
            {
                if (rank >= ranks[i].Rank && rank < ranks[i + 1].Rank)
                {
                    nowRank = ranks[i];
                    subRank = ranks[i + 1].Rank - ranks[i].Rank;
                    break;
                }
            }
            else
            {
                if (rank >= ranks[i].Rank)
                {
                    nowRank = ranks[i];

                }
            }
        }
        // Points above the tier's floor choose the star sprite; with tiers at 0, 5 and 10, a rank
        // of 7 picks the tier at 5 and sprite star-2.
        starNum = userdata.Rank - nowRank.Rank;
        labRank.text = nowRank.Title;
        iconRank.GetComponent<Image>().sprite = Resources.Load<Sprite>("Graphics/UI/Sliced Images/rank_0" + nowRank.ID);
        iconRankStar.GetComponent<Image>().sprite = Resources.Load<Sprite>("Graphics/UI/Sliced Images/star-" + starNum);
        txtGold.text = userdata.Gold.ToString();
    }

    #region Button
    //隐藏坦克商店
    public void hideFactoryPanel()
    {
        tankFactoryPanel.gameObject.GetComponent<UIPanelBase>().Hide();
    }

    public void btnAdClick()
    {
        // Accepting plays the rewarded ad; declining resets AdsShowCount to 0 and hides the button
        // until Start sees the count at 4 or more again.
        ConfirmHandleDelegate okHandler = () =>
        {
            ShowRewardedAd();
        };
        ConfirmHandleDelegate cancelHandler = () =>
        {
            UserData userData = GlobalManager.getUserData();
            userData.AdsShowCount = 0;
            GlobalManager.saveUserData(userData);
            btnAds.SetActive(false);
        };
        ShowConifrmPanel(GameData.getText("34"), okHandler, cancelHandler, true);
    }
    public void ShowRewardedAd()
    {
        if (!Advertisement.IsReady(RewardedPlacementId))
        {
            return;
        }
        // adCategory tells HandleShowResult which reward to grant, since both show methods share
        // one callback.
        adCategory = ShowADCategory.GetStar;
        var options = new ShowOptions { resultCallback = HandleShowResult };
        Advertisement.Show(RewardedPlacementId, options);
    }

    public void ShowGoldRewardedAd()
    {
        if (!Advertisement.IsReady(RewardedPlacementId))
        {
            return;
        }
        adCategory = ShowADCategory.GetGold;
        var options = new ShowOptions { resultCallback = HandleShowResult };
        Advertisement.Show(RewardedPlacementId, options);
    }

    /// <summary>
    /// Only a Finished result pays out; Skipped and Failed grant nothing and leave all state
    /// unchanged.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        UserData userdata = GlobalManager.getUserData();
        switch (result)
        {
            case ShowResult.Finished:
                switch (adCategory)
                {
                    case ShowADCategory.GetStar:
                        // The GetStar branch adds 50 gold and resets AdsShowCount to 0.
                        int starNum = 50;
                        GlobalManager.AddGold(starNum);
                        btnAds.gameObject.SetActive(false);
                        userdata.AdsShowCount = 0;
                        GlobalManager.saveUserData(userdata);
                        TipsManager.Show(String.Format(GameData.getText("82"), starNum), null);
                        break;
                    case ShowADCategory.GetGold:
                        // Stores the watch time that ADHandle measures the 600-second interval
                        // from, then clears isShowedAd and calls ADHandle at once to start the new
                        // countdown.
                        userdata.AdsTime = System.DateTime.Now.ToString();
                        int goldNum = 20;
                        GlobalManager.AddGold(goldNum);
                        GlobalManager.saveUserData(userdata);
                        isShowedAd = false;
                        ADHandle();
                        TipsManager.Show(String.Format(GameData.getText("82"), goldNum), null);
                        break;
                    default:
                        break;
                }
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                break;
            default:
                break;
        }
    }
    public delegate void AsyncEventHandler(string deviceID, string name, string imageName);
    public void ShowRankPanel()
    {

        UserData userdata = GlobalManager.getUserData();
        string name = string.Empty;
        if (PlayerPrefs.HasKey(GlobalManager.playerNamePrefKey))
        {
            name = PlayerPrefs.GetString(GlobalManager.playerNamePrefKey);
        }

        string imageName = string.Empty;
        if (PlayerPrefs.HasKey(GlobalManager.playerImagePrefKey))
        {
            imageName = PlayerPrefs.GetString(GlobalManager.playerImagePrefKey);
        }

        // A sync is needed when no DeviceID is stored yet, or when the name or image saved in
        // PlayerPrefs differs from the user data.
        if (string.IsNullOrEmpty(userdata.DeviceID) || name != userdata.Name || imageName != userdata.ImageName)
        {
            string deviceID = SystemInfo.deviceUniqueIdentifier;

            AsyncEventHandler asyncEventHandler = new AsyncEventHandler(UpdateUser);
            // BeginInvoke runs UpdateUser on a thread pool thread; no callback is passed, so
            // completion is seen only when Update polls isDone.
            IAsyncResult result = asyncEventHandler.BeginInvoke(deviceID, name, imageName, null, null);
            loadingPanel.SetActive(true);

        }
        else
        {
            // When already in sync, the panel opens and shows the ladder ranking without a server
            // call.
            rankPanel.gameObject.GetComponent<UIPanelBase>().Show();
            RankPanel rankPanelCtl = rankPanel.GetComponent<RankPanel>();
            rankPanelCtl.showLadderRank();
        }

    }
    //显示邀请码输入界面
    public void ShowVerInvitePanel()
    {
        verInvitePanel.GetComponent<UIPanelBase>().Show();
    }

    public void ShowInvitePanel()
    {
        invitePanel.GetComponent<UIPanelBase>().Show();
        invitePanel.GetComponent<InvitePanel>().InviteInit();
    }
    //显示符文商店详情
    public void ShowRunePanel()
    {
        runePanel.GetComponent<UIPanelBase>().Show();
        runePanel.GetComponent<RunePanelController>().Init();
    }
    //显示系统设置信息
    public void ShowConfigPanel()
    {
        mainSetPanel.GetComponent<UIPanelBase>().Show();
    }



    /// <summary>
    /// 点击自定义按钮
    /// </summary>
    public void ShowCustomRoomPanel()
    {
        customRoomPanel.GetComponent<UIPanelBase>().Show();
        CustomRoom customController = customRoomPanel.GetComponent<CustomRoom>();
        customController.Refresh();
    }

    /// <summary>
    /// 点击加入远程按钮
    /// </summary>
    public void ShowJoinCustomRoomPanel()
    {
        joinRoomPanel.GetComponent<UIPanelBase>().Show();
    }

    /// <summary>
    /// 选择游戏模式
    /// </summary>
    public void ShowCustomSelectPanel()
    {
        customSelectPanel.GetComponent<UIPanelBase>().Show();
    }

    public void CustomButtonClick()
    {
        ShowCustomSelectPanel();
    }
    public void ShowTankSelectPanel()
    {
        tankFactoryPanel.GetComponent<UIPanelBase>().Show();
        // The callback shows the tank preview again after the selection panel closes.
        tankFactoryPanel.GetComponent<TankSelectPanelUIController>().onClose = () =>
        {
            if (previewPanel != null)
            {
                previewPanel.GetComponent<MainTankPreview>().showPeview(true);
            }
        };
    }


    //进入战斗 大乱斗
    public void StartMelee()
    {
        // The Loading scene reads loadingSceneName and modeCategory to decide what to load;
        // clearing the custom room event keeps the match from being treated as a custom one.
        GlobalManager.loadingSceneName = "Melee";
        sceneFader.FadeTo("Loading");
        GlobalManager.modeCategory = ModeCategory.Melee;
        GlobalManager.CustomRoomEvent = RangerNet.CustomRoomEvent.None;
        playSoundEffect("sound-ui-opera");

    }
    //进入战斗 单机训练
    public void startTraining()
    {
        // Training leaves CustomRoomEvent unchanged, unlike the other mode buttons.
        GlobalManager.loadingSceneName = "Training";
        sceneFader.FadeTo("Loading");
        GlobalManager.modeCategory = ModeCategory.Training;
        playSoundEffect("sound-ui-opera");
    }
    //单机残局守护
    public void startDefense()
    {
        playSoundEffect("sound-ui-opera");
        GlobalManager.loadingSceneName = "Defense";
        sceneFader.FadeTo("Loading");
        GlobalManager.modeCategory = ModeCategory.Defense;
        GlobalManager.CustomRoomEvent = RangerNet.CustomRoomEvent.None;
    }
    //无尽淘汰
    public void startTeam()
    {
        playSoundEffect("sound-ui-opera");
        GlobalManager.modeCategory = ModeCategory.Team;
        GlobalManager.CustomRoomEvent = RangerNet.CustomRoomEvent.None;
        GlobalManager.loadingSceneName = "Team";
        sceneFader.FadeTo("Loading");
    }
    //大逃杀
    public void startRoyale()
    {
        playSoundEffect("sound-ui-opera");
        GlobalManager.modeCategory = ModeCategory.Royale;
        GlobalManager.CustomRoomEvent = RangerNet.CustomRoomEvent.None;
        GlobalManager.loadingSceneName = "Royale";
        sceneFader.FadeTo("Loading");
    }
    #endregion
    public void UpdateUser(string deviceID, string name, string imageName)
    {
        try
        {
            UserData userdata = GlobalManager.getUserData();
            // A stored DeviceID takes priority over the one passed in, so an existing server
            // record keeps its ID.
            if (!string.IsNullOrEmpty(userdata.DeviceID))
            {
                deviceID = userdata.DeviceID;
            }
            // Runs on a worker thread and reports its outcome only through createUserResult and
            // isDone.
            createUserResult = ApiManager.Create(deviceID, name, imageName, 1, userdata.Rank, userdata.ChickenCount, userdata.Wave);
        }
        catch (Exception)
        {
            // Any exception during the call counts as an unsuccessful sync.
            createUserResult = false;
        }

        isDone = true;
    }

    // Update is called once per frame
    void Update()
    {
        // The Android back key closes every sub-panel and opens the settings panel.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            tankFactoryPanel.gameObject.SetActive(false);
            rankPanel.gameObject.SetActive(false);
            loadingPanel.gameObject.SetActive(false);
            verInvitePanel.gameObject.SetActive(false);
            invitePanel.gameObject.SetActive(false);
            runePanel.gameObject.SetActive(false);
            customRoomPanel.gameObject.SetActive(false);
            joinRoomPanel.gameObject.SetActive(false);
            customSelectPanel.gameObject.SetActive(false);
            achievmentPanel.gameObject.SetActive(false);
            mainSetPanel.GetComponent<UIPanelBase>().Show();
        }
        // Completes a sync started by ShowRankPanel, here on the main thread where Unity objects
        // may be used.
        if (isDone)
        {
            if (createUserResult)
            {
                UserData userData = GlobalManager.getUserData();
                userData.DeviceID = SystemInfo.deviceUniqueIdentifier;

                string name = string.Empty;
                if (PlayerPrefs.HasKey(GlobalManager.playerNamePrefKey))
                {
                    name = PlayerPrefs.GetString(GlobalManager.playerNamePrefKey);
                }

                string imageName = string.Empty;
                if (PlayerPrefs.HasKey(GlobalManager.playerImagePrefKey))
                {
                    imageName = PlayerPrefs.GetString(GlobalManager.playerImagePrefKey);
                }

                userData.Name = name;
                userData.ImageName = imageName;
                // The saved fields now match PlayerPrefs, so the ShowRankPanel call below opens
                // the panel instead of syncing again.
                GameData.saveData(userData);
                GlobalManager.userData = userData;
                ShowRankPanel();

            }
            else
            {
                // A failed sync shows a text entry as a tip and leaves the rank panel closed.
                TipsManager.Show(GameData.getText("59"));
            }
            loadingPanel.SetActive(false);
            // Cleared after handling, so each result is processed only once.
            isDone = false;
        }

    }
}
