/*
 * Show builds the notice from a prefab and stores the callback on its component; Close later
 * destroys that object and runs the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 奖励通知：在UI下显示标题、提示和图标，关闭时调用onClosed
/// </summary>
public class RewardsNotifyManager : MonoBehaviour
{
    public Text txtTitle;
    public Text txtTip;
    public Image icon;
    private Action onClosed;

    public static void Show(RewardContent content, Action onClosed)
    {
        GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/RewardsNotify"));
        // This needs an object named UI in the scene; without one, Find returns null and this line
        // throws.
        go.transform.SetParent(GameObject.Find("UI").transform, false);
        RewardsNotifyManager notify = go.GetComponent<RewardsNotifyManager>();
        notify.txtTitle.text = content.Title;
        notify.txtTip.text = content.Tip;
        notify.icon.sprite = content.Icon;
        notify.onClosed = onClosed;
    }

    public void Close()
    {
        // Destroy takes effect only at the end of the frame, so onClosed still runs here.
        Destroy(gameObject);
        if (onClosed != null)
        {
            onClosed();
        }
    }
}
