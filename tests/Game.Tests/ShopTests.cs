/*
 * Drives the hub's tank factory, colour and decoration shops, rune panel, ads and achievements.
 * Most tests go through Run. It starts a returning player on a modified save, walks to the hub,
 * runs a text script, and hands back each "show" snapshot together with the save afterwards.
 * Assertions then read panel text from the snapshots and values from the save. The last two tests
 * load the Main scene in-process instead, to reach the factory's preview model and the
 * achievements panel directly. The constants are scene paths and script fragments shared by the
 * scripts.
 */
using System;
using System.Linq;
using BelvoTix;
using UnityEngine;
using Xunit;

// Issue 5: the hub's shops and panels, opened from the hub as a returning player would.
public class ShopTests
{
    /// <summary>
    /// Opens the tank factory. Several scripts begin with this, and one opens it a second time.
    /// </summary>
    const string Factory = "call UI ShowTankSelectPanel\n";
    /// <summary>
    /// The trailing space lets the confirm window's method name be appended straight after the
    /// path.
    /// </summary>
    const string Confirm = "UI/Prefabs/ConfirmWindow(Clone) ";
    const string Colors = "UI/tankFactoryPanel/colorSelectPanel/Prefabs/ColorSelectItem(Clone)";
    const string Decor = "UI/tankFactoryPanel/decorationSelectPanel";
    const string Runes = "UI/runePanel";
    const string Notice = "UI/Prefabs/RewardsNotify(Clone)";

    // Runs the script in the hub on the changed save; gives what each "show" printed and the save after.
    static string[] Run(Action<UserData> change, string script, out UserData save)
    {
        using (var run = PlayerRun.Returning(change))
        {
            var shows = run.Shows(PlayerRun.ToHub + script);
            save = run.Save;
            // Each snapshot is cut at its first "\n> ", so only the printed tree is kept and the
            // echo of later script commands is dropped.
            return shows.Select(t => t.Split(new[] { "\n> " }, 2, StringSplitOptions.None)[0]).ToArray();
        }
    }

    [Fact]
    public void FactoryWalksTheTanksAndTheirSkillsAndSelectsAnOwnedOne()
    {
        UserData save;
        // The script unlocks the second hero, then steps through the tanks. It checks the first
        // tank, holds the skill button on the second, moves to the locked third, goes back one,
        // selects it for battle, and finally reopens and hides the factory.
        var shows = Run(s => s.Heros[1].IsUnLocked = true, Factory + "show\ncall UI/tankFactoryPanel ChangeTank 1\n" +
            "pointer down UI/tankFactoryPanel/skillPanel/skill1 0 0\nshow\npointer up UI/tankFactoryPanel/skillPanel/skill1 0 0\n" +
            "call UI/tankFactoryPanel ChangeTank 1\nshow\ncall UI/tankFactoryPanel ChangeTank -1\ncall UI/tankFactoryPanel SelectTankBattle\n" +
            "wait 1\nshow\n" + Factory + "call UI/tankFactoryPanel hideFactoryPanel\nshow", out save);
        Assert.Contains("TankTitle: \"Scout\"", shows[1]);
        Assert.Contains("labLife: \"Life\"", shows[1]);
        Assert.Contains("btnSelect: button\n    Text: \"Select\"", shows[1]);
        // The first tank has no previous button.
        Assert.DoesNotContain("btnPre", shows[1]);
        Assert.Contains("TankTitle: \"Guardian\"", shows[2]);
        Assert.Contains("infoPanel/TitleText: \"Repair\"", shows[2]);
        Assert.DoesNotContain("lockMask", shows[2]);
        Assert.Contains("TankTitle: \"Engineer\"", shows[3]);
        // The third tank is still locked and shows its 600 price.
        Assert.Contains("lockMask: [lock]", shows[3]);
        Assert.Contains("costInSelectButton: [coin]\n      Text: \"600\"", shows[3]);
        Assert.DoesNotContain("tankFactoryPanel", shows[4]);
        Assert.Contains("Tanks/Tank2(Clone)/uiCanvas", shows[4]);
        Assert.DoesNotContain("tankFactoryPanel", shows[5]);
        // Selecting moves battle duty to the hero with ID 2 alone.
        Assert.Equal(new[] { 2 }, save.Heros.Where(h => h.IsBattle).Select(h => h.ID));
    }

    [Theory]
    [InlineData(400, "OKClick", 100, true, false)]
    [InlineData(250, "OKClick", 250, false, true)]
    [InlineData(400, "CancelClick", 400, false, false)]
    public void LockedTankIsBoughtAfterConfirming(int gold, string answer, int left, bool bought, bool tip)
    {
        UserData save;
        // Stepping once reaches the second hero, locked in the default save, so selecting it asks
        // to unlock. The cases show a price of 300: 400 gold leaves 100, 250 is too little, and
        // cancelling changes nothing.
        var shows = Run(s => s.Gold = gold, Factory + "call UI/tankFactoryPanel ChangeTank 1\ncall UI/tankFactoryPanel SelectTankBattle\nshow\n" +
            "call " + Confirm + answer + "\nshow", out save);
        Assert.Contains("txtContent: \"Unlock this tank?\"", shows[1]);
        Assert.Equal(bought, !shows[2].Contains("lockMask"));
        Assert.Equal(tip, shows[2].Contains("Tips(Clone)/Text: \"Not enough gold.\""));
        Assert.Contains("txtGold: \"" + left + "\"", shows[2]);
        Assert.Equal(left, save.Gold);
        Assert.Equal(bought, save.Heros[1].IsUnLocked);
        // Buying a tank does not select it, so the first hero stays the battle tank.
        Assert.True(save.Heros[0].IsBattle);
    }

    [Theory]
    [InlineData(100, true)]
    [InlineData(50, false)]
    public void OwnedColourIsAppliedLockedOneIsPreviewedAndBought(int gold, bool bought)
    {
        UserData save;
        var preview = "call UI/tankFactoryPanel/colorPreviewPanel ";
        // The save owns colours 1 and 2. The first click applies colour 2. The second click, on
        // colour 3, opens a preview, which is cancelled, reopened and then unlocked.
        var shows = Run(s => { s.Gold = gold; s.Colors.Add(2); }, Factory + "call " + Colors + "[1] onButtonClick\ncall " + Colors +
            "[2] onButtonClick\nshow\n" + preview + "onCancelClicked\nshow\ncall " + Colors + "[2] onButtonClick\n" + preview +
            "onUnlockClicked\nshow\ncall " + Confirm + "OKClick\nshow", out save);
        Assert.Contains("colorPreviewPanel/costText: \"80\"", shows[1]);
        Assert.Contains("colorPreviewPanel/btnBack: button\n    Text: \"Back\"", shows[1]);
        Assert.Contains("colorPreviewPanel/title: \"Colour Preview\"", shows[1]);
        Assert.DoesNotContain("colorPreviewPanel", shows[2]);
        Assert.Contains("txtContent: \"Unlock for 80 gold?\"", shows[3]);
        Assert.Contains(bought ? "Tips(Clone)/Text: \"Unlocked!\"" : "Tips(Clone)/Text: \"Not enough gold.\"", shows[4]);
        // The number of "80" price labels drops from two to one once the colour is bought and
        // loses its price.
        Assert.Equal(bought ? 1 : 2, shows[4].Split(new[] { "priceText: \"80\"" }, StringSplitOptions.None).Length - 1);
        // An 80-gold colour leaves 20 of 100. With 50 gold, nothing is spent.
        Assert.Equal(bought ? 20 : 50, save.Gold);
        Assert.Equal(bought ? new[] { 1, 2, 3 } : new[] { 1, 2 }, save.Colors);
        Assert.Equal(bought ? 3 : 2, save.Heros[0].CurrentColorID);
    }

    [Theory]
    [InlineData(100, true)]
    [InlineData(30, false)]
    public void LockedDecorationIsBoughtWithANotice(int gold, bool bought)
    {
        UserData save;
        // Toggling the second decoration item shows its 40 price. Confirming asks to unlock it.
        // Only when the buy succeeds does the script close the notice and confirm again.
        var shows = Run(s => s.Gold = gold, Factory + "call UI/tankFactoryPanel showDecorationSelectPanel\ncall " + Decor +
            "/contentPanel/DecorationItem(Clone)[1] onToggleValueChange true\nshow\ncall " + Decor + " onConfirmButtonClicked\nshow\n" +
            "call " + Confirm + "OKClick\nshow\n" + (bought ? "call " + Notice + " Close\ncall " + Decor + " onConfirmButtonClicked\nshow" : ""), out save);
        Assert.Contains("unlockPanel: [coin]\n      priceText: \"40\"", shows[1]);
        Assert.Contains("txtContent: \"Unlock for 40 gold?\"", shows[2]);
        // 100 gold pays the 40 price, leaving 60. 30 gold is too little and nothing changes.
        Assert.Equal(gold - (bought ? 40 : 0), save.Gold);
        Assert.Equal(bought ? new[] { 1, 2 } : new[] { 1 }, save.Decorations);
        Assert.Equal(bought ? 2 : 0, save.Heros[0].CurrentDecorationID);
        if (bought)
        {
            Assert.Contains("RewardsNotify(Clone)/icon: [Decoration2]", shows[3]);
            Assert.Contains("RewardsNotify(Clone)/txtTitle: \"Decorations\"", shows[3]);
            Assert.Contains("RewardsNotify(Clone)/txtTip: \"Unlocked!\"", shows[3]);
            Assert.Contains("confirmText/txtSelect: \"Select\"", shows[3]);
            Assert.DoesNotContain("decorationSelectPanel", shows[4]);
        }
        else
        {
            Assert.Contains("Tips(Clone)/Text: \"Not enough gold.\"", shows[3]);
        }
    }

    [Theory]
    [InlineData("none", "onConfirmButtonClicked", -1)]
    [InlineData("DecorationItem(Clone)[3]", "onConfirmButtonClicked", 4)]
    [InlineData("DecorationItem(Clone)[3]", "closePanel", 1)]
    public void OwnedDecorationOrNoneIsConfirmedAndCloseKeepsTheSaved(string item, string button, int saved)
    {
        UserData save;
        // The save owns decoration 4 and wears 1. Confirming "none" stores -1, confirming the
        // fourth item stores 4, and closing the panel keeps the saved 1.
        var shows = Run(s => { s.Decorations.Add(4); s.Heros[0].CurrentDecorationID = 1; }, Factory + "call UI/tankFactoryPanel showDecorationSelectPanel\n" +
            "call " + Decor + "/contentPanel/" + item + " onToggleValueChange true\ncall " + Decor + " " + button + "\nshow", out save);
        Assert.DoesNotContain("decorationSelectPanel", shows[1]);
        Assert.Contains("tankFactoryPanel", shows[1]);
        Assert.Equal(saved, save.Heros[0].CurrentDecorationID);
    }

    [Fact]
    public void WithoutADecorationConfirmKeepsNone()
    {
        UserData save;
        // With no change to the save, nothing is toggled before confirming, and the saved
        // decoration is -1.
        var shows = Run(null, Factory + "call UI/tankFactoryPanel showDecorationSelectPanel\ncall " + Decor + " onConfirmButtonClicked\nshow", out save);
        Assert.DoesNotContain("decorationSelectPanel", shows[1]);
        Assert.Contains("tankFactoryPanel", shows[1]);
        Assert.Equal(-1, save.Heros[0].CurrentDecorationID);
    }

    [Theory]
    [InlineData(100, true)]
    [InlineData(50, false)]
    public void RuneIsBoughtIntoTheStock(int gold, bool bought)
    {
        UserData save;
        // A rune costs 60. When bought, the notice is closed before the stock count is shown.
        var shows = Run(s => s.Gold = gold, "call UI ShowRunePanel\ncall " + Runes + " ShowBuyRunePanel\nclick " + Runes +
            "/buyRunePanel/layoutPanel/RuneBuyItem(Clone)/buyButton\nshow\n" + (bought ? "call " + Notice + " Close\nshow" : ""), out save);
        Assert.Contains("RuneBuyItem(Clone)/buyButton: button\n    Text: \"Buy\"", shows[1]);
        Assert.Equal(gold - (bought ? 60 : 0), save.Gold);
        // RunesAvaiable[0] counts unequipped runes of the first kind.
        Assert.Equal(bought ? 1 : 0, save.RunesAvaiable[0].Count);
        if (bought)
        {
            Assert.Contains("RewardsNotify(Clone)/txtTitle: \"Rune purchased\"", shows[1]);
            Assert.Contains("attackRuneCountText: \" x 1\"", shows[2]);
        }
        else
        {
            Assert.Contains("Tips(Clone)/Text: \"Not enough gold.\"", shows[1]);
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void RuneIsEquippedInAnOpenSlotAndUnequipped(bool unequip)
    {
        UserData save;
        var list = Runes + "/selectRunePanel/layoutPanel/RuneSelectItem(Clone)";
        // The save owns one rune of the first kind. Slot 1 is locked below level 2. Slot 0 opens
        // the list, and its select button equips the rune. In the unequip case the same slot's
        // list removes it again.
        var shows = Run(s => s.RunesAvaiable[0].Count = 1, "call UI ShowRunePanel\ncall " + Runes + "/contentPanel/slot1 onRuneItemClicked\nshow\n" +
            "call " + Runes + "/contentPanel/slot0 onRuneItemClicked\nshow\nclick " + list + "/selectButton\nshow\n" +
            (unequip ? "call " + Runes + "/contentPanel/slot0 onRuneItemClicked\nclick " + list + "/unequipButton\nshow" : ""), out save);
        Assert.Contains("slot1: button\n    lockImage: [lock]", shows[1]);
        Assert.Contains("Tips(Clone)/Text: \"Reach level 2 to unlock this rune slot.\"", shows[1]);
        Assert.Contains("RuneSelectItem(Clone)/countText: \"x 1\"", shows[2]);
        // The second list item owns no runes, so its select button cannot be pressed.
        Assert.Contains("RuneSelectItem(Clone)[1]/selectButton: button (not interactable)", shows[2]);
        Assert.Contains("slot0: button\n    runeImage: [rune-power]", shows[3]);
        Assert.Contains("runeBuffText: \"Attack +3\\n\"", shows[3]);
        Assert.Contains("Tips(Clone)/Text: \"Rune equipped\"", shows[3]);
        // Equipping moves the rune from the stock into the equipped list, and unequipping moves it
        // back.
        Assert.Equal(unequip ? 0 : 1, save.Runes.Count);
        Assert.Equal(unequip ? 1 : 0, save.RunesAvaiable[0].Count);
        if (unequip)
        {
            Assert.Contains("runeBuffText: \"No runes equipped\"", shows[4]);
            Assert.Contains("Tips(Clone)/Text: \"Rune removed\"", shows[4]);
        }
    }

    [Theory]
    [InlineData("OKClick", 150)]
    [InlineData("CancelClick", 100)]
    public void HubAdsPayAndTheGoldAdCoolsDown(string answer, int gold)
    {
        UserData save;
        // The save has AdsShowCount 4, which shows the hub ad button. The script answers its
        // offer, then plays the gold ad and looks at the button 2 s later.
        var shows = Run(s => s.AdsShowCount = 4, "show\ncall UI btnAdClick\nshow\ncall " + Confirm + answer + "\nshow\n" +
            "call UI ShowGoldRewardedAd\nshow\nwait 2\nshow", out save);
        Assert.Contains("btnAds: button", shows[1]);
        Assert.Contains("btnGoldAds: button\n    txtAdTime: \"\"", shows[1]);
        Assert.Contains("txtContent: \"Watch a short video to earn 50 gold?\"", shows[2]);
        // The ad button is gone whichever answer was given, and AdsShowCount is reset to 0.
        Assert.DoesNotContain("btnAds:", shows[3]);
        // Accepting adds 50 to the save's 100. Cancelling keeps 100.
        Assert.Contains("txtGold: \"" + gold + "\"", shows[3]);
        Assert.Equal(gold == 150, shows[3].Contains("Tips(Clone)/Text: \"You got 50 gold!\""));
        Assert.Contains("Tips(Clone)/Text: \"You got 20 gold!\"", shows[4]);
        // The gold ad then cools down. Two seconds after it, the timer reads 09:58.
        Assert.Contains("btnGoldAds: button (not interactable)\n    txtAdTime: \"09:58\"", shows[5]);
        Assert.Equal(gold + 20, save.Gold);
        Assert.Equal(0, save.AdsShowCount);
        // The saved time of the gold ad must be within the last minute.
        Assert.InRange((DateTime.Now - DateTime.Parse(save.AdsTime)).TotalSeconds, 0, 60);
    }

    // The factory's preview model (TankDisplay under the TankRotator) wears the saved colour and decoration.
    [Fact]
    public void FactoryPreviewWearsTheSavedColourAndDecoration()
    {
        InProcess.Load("Main", ModeCategory.None, s => { s.Heros[0].CurrentColorID = 3; s.Heros[0].CurrentDecorationID = 6; });
        GameObject.Find("UI").GetComponent<MainUIController>().ShowTankSelectPanel();
        Runtime.Frame();
        var display = GameObject.Find("TankRotator").GetComponentInChildren<TankDisplay>();
        Assert.Equal(ColorUtils.hexToColor("1F3A93FF"), display.turrentMat.GetComponent<Renderer>().material.color);
        Assert.Equal("Decorations/Decoration6(Clone)", display.m_AttachedDecoration.name);
        // The decoration is attached under the model's "body" transform.
        Assert.Equal("body", display.m_AttachedDecoration.transform.parent.name);
        display.DetachTankDecoration();
        Runtime.Frame();
        // Unity's == null check confirms the detached decoration object was destroyed.
        Assert.True(display.m_AttachedDecoration == null);
    }

    // No scene button of the first commit shows the achievements panel: its Show and LoadDataAndInit
    // run in-process on the hub of the player's table.
    [Fact]
    public void AchievementsShowProgressClearedFirstAndPayOnce()
    {
        // Rank 14 and five games played give two cleared achievements out of nine, and these are
        // listed first.
        InProcess.Load("Main", ModeCategory.None, s => { s.Rank = 14; s.TotalPlayCount = 5; });
        var panel = GameObject.Find("UI").GetComponent<MainUIController>().achievmentPanel.GetComponent<AchievementPanelController>();
        panel.Show();
        panel.LoadDataAndInit();
        var items = panel.contentPanel.GetComponentsInChildren<AchievementPanelItem>();
        Assert.Equal("2/9", panel.txtTotalProgress.text);
        Assert.Equal(new[] { "First Steps", "Rising Star", "Commander" }, items.Take(3).Select(i => i.txtTitle.text));
        Assert.Equal(new[] { "5/5", "116.67 %", "58.33 %" }, items.Take(3).Select(i => i.txtProgress.text));
        // The slider holds the same fraction as the 58.33 % text, checked to three decimals.
        Assert.Equal(0.5833f, items[2].progressSlider.value, 3);
        // An achievement not yet reached has no receive button.
        Assert.False(items[2].btnReceive.gameObject.activeSelf);
        items[0].btnReceive.onClick.Invoke();
        Runtime.Frame();
        Assert.Equal("You got 30 gold!", SceneTable.Find("UI/Prefabs/RewardsNotify(Clone)").GetComponent<RewardsNotifyManager>().txtTitle.text);
        Assert.False(items[0].btnReceive.gameObject.activeSelf);
        Assert.True(items[0].rewardedImage.activeSelf);

        panel.Close();
        panel.Show();
        panel.LoadDataAndInit();
        // After reopening, the nine items from the first load are still children of the content
        // panel, so the reloaded list starts after them.
        items = panel.contentPanel.GetComponentsInChildren<AchievementPanelItem>().Skip(9).ToArray();
        // The claimed achievement no longer leads the list; the still-unclaimed cleared one comes
        // first.
        Assert.Equal("Rising Star", items[0].txtTitle.text);
        var claimed = items.Single(i => i.txtTitle.text == "First Steps");
        Assert.False(claimed.btnReceive.gameObject.activeSelf);
        Assert.True(claimed.rewardedImage.activeSelf);
        var saved = GameData.getData<UserData>();
        // The 30-gold reward takes the gold from 100 to 130. ID 3 is stored as claimed, so it pays
        // only once.
        Assert.Equal(130, saved.Gold);
        Assert.Equal(new[] { 3 }, saved.RewardedAchievements);
    }
}
