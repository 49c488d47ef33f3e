/*
 * Victory panel that shows the result and reward labels, plus a button to double the gold by
 * watching a rewarded ad through the Unity Ads API.
 */
using BelvoTix;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System;

/// <summary>
/// 胜利面板/奖励统计
/// </summary>
public class SuccessPanel : MonoBehaviour
{

    public Text txtResult;
    public GameObject btnCancel;
    public Text txtEnd;

    public Text txtKill;//击杀数描述

    public Text labGet;//得到描述
    public Text txtGoldCount;//金币数量
    private const string RewardedPlacementId = "rewardedVideo";
    [NonSerialized]
    public int adGoldCount;

    public Button doubleGoldButton;
    public Text txtExpCount;//经验值数量

    // Use this for initialization
    void Start()
    {
        txtEnd.text = GameData.getText("23");
        txtResult.text = GameData.getText("10");

        labGet.text = GameData.getText("35");
        btnCancel.transform.Find("Text").GetComponent<Text>().text = GameData.getText("12");
    }

    // Update is called once per frame
    void Update() { }

    public void ShowGoldRewardedAd()
    {
        // Nothing happens when the ad placement is not ready.
        if (Advertisement.IsReady(RewardedPlacementId))
        {
            ShowOptions options = new ShowOptions { resultCallback = HandleShowResult };

            Advertisement.Show(RewardedPlacementId, options);
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            // Only a finished ad pays. For adGoldCount 50 it adds 50 more gold, hides the double
            // button and shows X100. Skipped and failed ads change nothing.
            case ShowResult.Finished:
                GlobalManager.AddGold(adGoldCount);
                doubleGoldButton.gameObject.SetActive(false);
                txtGoldCount.text = "X" + (adGoldCount * 2).ToString();
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                break;
        }
    }



}
