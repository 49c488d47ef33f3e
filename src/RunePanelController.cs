/*
 * Shows the player's rune slots, the combined bonus of the equipped runes and how many of each
 * rune type are owned. Init subscribes to the buy and select panels: a purchase refreshes only the
 * owned counts, while an equip change reloads everything through loadData. Clicking a slot opens
 * the select panel if the slot is unlocked, or shows the level needed if it is locked. The
 * category-to-sprite-path map is built lazily and passed to both child panels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BelvoTix;
using UnityEngine;
using UnityEngine.UI;

public class RunePanelController : UIPanelBase
{
    public GameObject contentPanel;
    public Text runeBuffText;
    public UIPanelBase buyRunePanel;
    public UIPanelBase selectRunePanel;
    private Dictionary<RuneCategory, string> _runeImages;
    public Text attackRuneCountText;
    public Text attacSpeedkRuneCountText;
    public Text lifeRuneCountText;
    public Text speedRuneCountText;

    /// <summary>
    /// Built on first access with one resource path per rune category. Callers index it by
    /// category, so a category missing here would throw KeyNotFoundException.
    /// </summary>
    public Dictionary<RuneCategory, string> runeImages
    {
        get
        {
            if (_runeImages == null)
            {
                _runeImages = new Dictionary<RuneCategory, string>();
                runeImages.Add(RuneCategory.Attack, "Graphics/UI/rune-power");
                runeImages.Add(RuneCategory.AttackSpeed, "Graphics/UI/rune-attack-speed");
                runeImages.Add(RuneCategory.Life, "Graphics/UI/rune-life");
                runeImages.Add(RuneCategory.MoveSpeed, "Graphics/UI/rune-speed");
            }   
            return _runeImages;
        }
    }

    public void Init()
    {
        buyRunePanel.GetComponent<RuneBuyPanelController>().onBuySuccessed += () =>
        {
            this.showAvaialbeRunes(GlobalManager.getUserData().RunesAvaiable);
        };
        selectRunePanel.GetComponent<RuneSelectPanelController>().onUpdated += () =>
        {
            this.loadData();
        };
        this.loadData();
    }

    public void Close()
    {
        this.Hide();
    }

    public void ShowBuyRunePanel()
    {
        this.buyRunePanel.Show();
        this.buyRunePanel.GetComponent<RuneBuyPanelController>().Init(runeImages);
    }


    /// <summary>
    /// A slot counts as unlocked when the player's level is greater than its index, so level 3
    /// unlocks indices 0 to 2. The data of each equipped rune is collected for the buff summary,
    /// and empty slots get an empty image name.
    /// </summary>
    private void loadData()
    {
        var userData = GlobalManager.getUserData();
        var datas = GameData.getAllData<RuneData>();
        var runeItems = this.contentPanel.GetComponentsInChildren<RuneItem>();

        var runeDatas = new List<RuneData>();

        foreach (var item in runeItems)
        {
            var unlock = userData.Level > item.Index;
            var userRune = userData.Runes.Find(r => r.Index == item.Index);
            var imageName = string.Empty;
            // No entry for the slot, or a RuneID of 0, means the slot is empty.
            if (userRune != null && userRune.RuneID > 0)
            {
               var data = datas.Find(r => r.ID == userRune.RuneID);
               runeDatas.Add(data);
               imageName = this.runeImages[(RuneCategory)data.Category];
            }
            item.SetData(unlock, imageName);
            // Removing the handler before adding it keeps one subscription per item, even though
            // loadData runs again after every equip change.
            item.onRuneClicked -= this.onRuneItemClicked;
            item.onRuneClicked += this.onRuneItemClicked;
        }
        this.showBuffInfo(runeDatas);
        this.showAvaialbeRunes(userData.RunesAvaiable); 
    }

    /// <summary>
    /// Rune IDs 1 to 4 feed the attack, attack speed, life and move speed counters in that order.
    /// </summary>
    private void showAvaialbeRunes(List<UserRuneCount> runeCount)
    {
        this.attackRuneCountText.text = this.getRuneCountString(runeCount, 1);
        this.attacSpeedkRuneCountText.text = this.getRuneCountString(runeCount, 2);
        this.lifeRuneCountText.text = this.getRuneCountString(runeCount, 3);
        this.speedRuneCountText.text = this.getRuneCountString(runeCount, 4);
    }

    /// <summary>
    /// First throws InvalidOperationException when the list has no entry for the ID, so user data
    /// must hold a count for each of the four IDs.
    /// </summary>
    private string getRuneCountString(List<UserRuneCount> runeCount, int runeId)
    {
        return " x " + runeCount.First((r) =>
            {
                return r.RuneID == runeId;
            }).Count.ToString();
    }

    /// <summary>
    /// With no rune equipped, a single text is shown. Otherwise values are summed per category and
    /// one line is written per category present.
    /// </summary>
    private void showBuffInfo(List<RuneData> runeListInUse)
    {
        if (runeListInUse.Count == 0)
        {
            this.runeBuffText.text = GameData.getText("113");
        }
        else
        {
            var runeBuff = new Dictionary<RuneCategory, double>();
            foreach (var rune in runeListInUse)
            {
                this.calcRuneBuff(rune, runeBuff);
            }
            var stringBuilder = new StringBuilder();
            foreach (var c in runeBuff.Keys)
            {
                switch (c)
                {
                    case RuneCategory.Attack:
                        stringBuilder.AppendFormat( GameData.getText("25") + " +{0}\r\n", runeBuff[c]);
                        break;
                    case RuneCategory.AttackSpeed:
                        // Attack speed and move speed are stored as fractions and shown as
                        // percentages with two decimals, so 0.05 + 0.03 shows +8.00%. Attack and
                        // life show their raw sums.
                        stringBuilder.AppendFormat(GameData.getText("27") + " +{0:F2}%\r\n", runeBuff[c] * 100);
                        break;
                    case RuneCategory.Life:
                        stringBuilder.AppendFormat(GameData.getText("24") + " +{0}\r\n", runeBuff[c]);
                        break;
                    case RuneCategory.MoveSpeed:
                        stringBuilder.AppendFormat(GameData.getText("26") + " +{0:F2}%\r\n", runeBuff[c] * 100);
                        break;
                }
            }
            this.runeBuffText.text = stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Adds the rune's value to its category total, creating the entry the first time the category
    /// appears.
    /// </summary>
    private void calcRuneBuff(RuneData rune, Dictionary<RuneCategory, double> runeBuff)
    {
        var category = (RuneCategory)rune.Category;
        if (runeBuff.ContainsKey(category))
        {
            runeBuff[category] += rune.RuneValue;
        }
        else
        {
            runeBuff[category] = rune.RuneValue;
        }
    }

    /// <summary>
    /// Uses the same level rule as loadData. The tip formats index + 1, so a click on index 4 shows
    /// 5.
    /// </summary>
    private void onRuneItemClicked(int index)
    {
        var userData = GlobalManager.getUserData();
        if (userData.Level > index)
        {
            selectRunePanel.Show();
            selectRunePanel.GetComponent<RuneSelectPanelController>().Init(runeImages, index);
        }
        else
        {
            TipsManager.Show(string.Format(GameData.getText("130"),index + 1));
        }
    }


}
