using System;
using BelvoTix;

/// <summary>
/// Shows a reward in the confirm dialog; onClosed runs when it is closed.
/// </summary>
public static class RewardsNotifyManager
{
    public static void Show(RewardContent content, Action onClosed)
    {
        TipsUtils.ShowConifrmPanel(content.Title + "\n" + content.Tip, delegate
        {
            if (onClosed != null)
            {
                onClosed();
            }
        }, null, false);
    }
}
