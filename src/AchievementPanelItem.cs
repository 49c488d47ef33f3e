using System;
using UnityEngine;

/// <summary>
/// 成就列表项，领取奖励时以金币数调用onRewardReceived
/// </summary>
public class AchievementPanelItem : MonoBehaviour
{
    public Action<int> onRewardReceived;

    public void setData(AchievementData data, AchievementProgress progress, bool rewarded)
    {
    }
}
