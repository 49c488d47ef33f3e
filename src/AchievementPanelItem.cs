/*
 * Fills one achievement row from its data and progress and handles claiming its reward. The
 * receive button shows only when the achievement is cleared and not yet rewarded. Clicking it adds
 * the ID to the user data's RewardedAchievements, adds RewardGoldCoins as gold, swaps the button
 * for the rewarded image and passes the coin count on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 成就列表项，领取奖励时以金币数调用onRewardReceived
/// </summary>
public class AchievementPanelItem : MonoBehaviour
{
    public Text txtTitle;
    public Text txtDescription;
    public Text txtProgress;
    public Slider progressSlider;
    public Button btnReceive;
    public GameObject rewardedImage;
    /// <summary>
    /// Optional; the click handler checks it for null before calling it.
    /// </summary>
    public Action<int> onRewardReceived;

    public void setData(AchievementData data, AchievementProgress progress, bool rewarded)
    {
        txtTitle.text = data.Title;
        txtDescription.text = data.Description;
        txtProgress.text = progress.ProgressDisplay;
        progressSlider.value = progress.Progress;
        rewardedImage.SetActive(rewarded);
        btnReceive.gameObject.SetActive(progress.IsCleared && !rewarded);
        btnReceive.onClick.AddListener(() =>
        {
            UserData userData = GlobalManager.getUserData();
            userData.RewardedAchievements.Add(data.ID);
            GlobalManager.AddGold(data.RewardGoldCoins);
            btnReceive.gameObject.SetActive(false);
            rewardedImage.SetActive(true);
            if (onRewardReceived != null)
            {
                onRewardReceived(data.RewardGoldCoins);
            }
        });
    }
}
