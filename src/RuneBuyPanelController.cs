/*
 * Fills a rune shop once and handles purchases. Init creates one entry per RuneData, with its
 * description, price, icon and a click handler bound to that rune. buyRune checks the player's
 * gold, increments the owned count, saves, charges the price and shows a reward popup. The popup's
 * close callback fires onBuySuccessed.
 */
using BelvoTix;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 符文购买页面控制器，用于购买符文和介绍符文的功能
/// </summary>
public class RuneBuyPanelController : UIPanelBase
{
    /// <summary>
    /// 符文列表面板
    /// </summary>
    public GameObject layoutPanel;

    /// <summary>
    /// 符文购买项预制件
    /// </summary>
    public GameObject buyItemPrefab;

    /// <summary>
    /// 符文购买成功后回调
    /// </summary>
    public Action onBuySuccessed;

    /// <summary>
    /// 是否已经初始化
    /// </summary>
    private bool _isInited;

    /// <summary>
    /// 符文图片
    /// </summary>
    private Dictionary<RuneCategory, string> _runeImages;

    public void Init(Dictionary<RuneCategory, string> runeImages)
    {
        // Repeated calls return early, keeping the first image map and avoiding duplicate entries.
        if (_isInited)
        {
            return;
        }
        List<RuneData> runes = GameData.getAllData<RuneData>();
        _runeImages = runeImages;
        foreach (RuneData data in runes)
        {
            GameObject itemObject = GameObject.Instantiate(buyItemPrefab, Vector3.zero, Quaternion.identity);
            itemObject.transform.SetParent(layoutPanel.transform, false);
            RuneBuyItem runeItem = itemObject.GetComponent<RuneBuyItem>();
            runeItem.descText.text = data.Description;
            runeItem.priceText.text = data.Price.ToString();
            // runeImages needs a key for every rune category in the data, or the dictionary
            // indexer throws.
            runeItem.runeImage.sprite = Resources.Load<Sprite>(runeImages[(RuneCategory)data.Category]);
            // Each listener captures its own data, because foreach declares a fresh variable per
            // iteration.
            runeItem.buyButton.onClick.AddListener(() =>
            {
                buyRune(data);
            });
        }
        _isInited = true;
    }

    /// <summary>
    /// 购买符文
    /// </summary>
    private void buyRune(RuneData data)
    {
        playSoundEffect("sound-ui-opera");
        UserData userData = GlobalManager.getUserData();
        // Gold exactly equal to the price is enough to buy.
        if (userData.Gold < data.Price)
        {
            TipsManager.Show(GameData.getText("60"));
            return;
        }
        else
        {
            // Increments the existing owned entry in place. First throws if the user data has no
            // entry for this rune ID, so every rune offered needs one.
            userData.RunesAvaiable.First(r => r.RuneID == data.ID).Count += 1;
            //保存用户数据
            GlobalManager.saveUserData(userData);
            GlobalManager.AddGold(-data.Price);
            RewardContent rewardContent = new RewardContent()
            {
                Title = GameData.getText("95"),
                Tip = GameData.getText("61"),
                Icon = Resources.Load<Sprite>(_runeImages[(RuneCategory)data.Category]),
            };
            // 显示奖励面板
            RewardsNotifyManager.Show(rewardContent, () =>
            {
                if (onBuySuccessed != null)
                {
                    onBuySuccessed();
                }
            });
        }
    }
}
