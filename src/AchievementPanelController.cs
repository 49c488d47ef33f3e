/*
 * Fills a list with one item per achievement from GameData, works out each one's progress from the
 * player's UserData, and shows how many are cleared. Cleared but unrewarded items go to the top,
 * and claiming a reward on an item pops up a coin notification. Close hides the panel and then
 * runs onClosed.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class AchievementPanelController : BelvoTix.UIPanelBase
{
    public GameObject contentPanel;
    public GameObject itemPrefab;
    public Text txtTotalProgress;

    // 关闭后恢复菜单
    public Action onClosed;

    public void Close()
    {
        Hide(true);
        if(onClosed!=null)
            onClosed();
    }

    // Use this for initialization
    public void LoadDataAndInit()
    {
        // Each call creates a new set of items and adds them after any children contentPanel
        // already has.
        UserData userData = GlobalManager.getUserData();
        List<AchievementData> achievements = GameData.getAllData<AchievementData>();

        int clearedCount = 0;
        List<GameObject> gos=new List<GameObject>();
        foreach(var data in achievements)
        {
            GameObject go = GameObject.Instantiate(itemPrefab, Vector3.zero, Quaternion.identity);
            AchievementPanelItem item = go.GetComponent<AchievementPanelItem>();
            // The handler only shows a notification whose title is text key "82" formatted with
            // the gold amount.
            item.onRewardReceived += (int gold) =>
            {
                RewardContent reward = new RewardContent();
                reward.Title = string.Format(GameData.getText("82"), gold);
                reward.Tip = "+ " + gold;
                reward.Icon = Resources.Load<Sprite>("Graphics/GUI Kit/07_Message/icon_coin");
                RewardsNotifyManager.Show(reward, null);
            };
            var progress = getProgress(data, userData);
            // Rewarded means the achievement's ID appears in the player's RewardedAchievements.
            var rewarded = userData.RewardedAchievements.Any(i => i == data.ID);

            if (progress.IsCleared)
            {
                clearedCount++;
                if (!rewarded)
                {
                    // Insert(0) puts cleared, unrewarded items first, in reverse data order, while
                    // the rest keep data order. Example: A and B cleared and unrewarded, with C
                    // not cleared, give B, A, C.
                    gos.Insert(0,go);
                }
                else
                {
                    gos.Add(go);
                }
            }
            else
            {
                gos.Add(go);
                    
            }
            item.setData(data, progress, rewarded);
        }
        // Items are parented only after sorting, so the list order becomes their sibling order in
        // contentPanel.
        foreach(var go in gos)
        {
            go.transform.SetParent(contentPanel.transform,false);
        }
        txtTotalProgress.text = string.Format("{0}/{1}", clearedCount, achievements.Count);
    }

    AchievementProgress getProgress(AchievementData achievementData, UserData userData)
    {
        int condition = achievementData.Condition;
        int progress = 0;
        AchievementCategory category = (AchievementCategory)achievementData.Category;
        // Reads the user stat that matches the category; an unknown category leaves progress at 0.
        switch (category)
        {
            case AchievementCategory.Rank:
                progress = userData.Rank;
                break;
            case AchievementCategory.TotalFailure:
                progress = userData.TotalFailureCount;
                break;
            case AchievementCategory.TotalKill:
                progress = userData.TotalKillCount;
                break;
            case AchievementCategory.TotalPlay:
                progress = userData.TotalPlayCount;
                break;
            case AchievementCategory.TotalSuccess:
                progress = userData.TotalSuccessCount;
                break;
            case AchievementCategory.TotalMVP:
                progress = userData.TotalMVPCount;
                break;
            default:
                break;
        }

        AchievementProgress achievementProgress = new AchievementProgress();
        // A condition of 0 counts as cleared, and the ratio then becomes NaN when progress is 0,
        // or infinity otherwise.
        achievementProgress.IsCleared = progress >= condition;
        achievementProgress.Progress = (float)progress / condition;
        // Category 1 shows a percentage and the others show a count. Example: progress 3 of 8
        // shows "37.50 %" or "3/8".
        if (achievementData.Category == 1)
        {
            achievementProgress.ProgressDisplay = string.Format("{0:F2} %", achievementProgress.Progress * 100);
        }
        else
        {
            achievementProgress.ProgressDisplay = string.Format("{0}/{1}", progress, condition);

        }
        return achievementProgress;
    }

}
/// <summary>
/// Result of getProgress: the cleared flag, the progress ratio, and the text shown on the item.
/// </summary>
public class AchievementProgress
{
    public bool IsCleared { get; set; }
    public float Progress { get; set; }
    public string ProgressDisplay { get; set; }
}
