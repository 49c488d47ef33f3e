/*
 * Carries the title, tip and icon that a reward notice shows.
 */
using UnityEngine;

/// <summary>
/// 奖励通知内容
/// </summary>
public class RewardContent
{
    public string Title { set; get; }
    public string Tip { set; get; }
    public Sprite Icon { set; get; }
}
