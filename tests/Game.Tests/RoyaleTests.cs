/*
 * Tests the offline Royale match in two ways. One test drives a whole player run by script and
 * reads the printed "show" snapshots. The others load the Royale scene in-process and step the
 * runtime by hand. Royale loads the scene with a chosen decoration on the first hero. Drop presses
 * the parachute and switches off life regeneration. Until advances time half a second at a time,
 * freezes each AI that has dropped in, and records tip texts. Until fills the tips list per test
 * instance, so a test reads it only after its own Until calls.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelvoTix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static InProcess;

// Issue 11: the offline Royale match. The drop runs through the player; props, the safe zone and the
// results need the world and run in-process on the Royale scene of the player's table.
public class RoyaleTests
{
    /// <summary>
    /// Tip texts seen during Until, in order. A tip seen again on the next poll is kept once, but a
    /// tip that comes back after a different one is added again.
    /// </summary>
    readonly List<string> tips = new List<string>();

    // The scene a second after it starts, the aircraft on its way.
    static RoyaleController Royale(int decoration = 0)
    {
        // The save hook sets the first hero's decoration. The landing test expects that decoration
        // on the tank only once it touches ground.
        InProcess.Load("Royale", ModeCategory.Royale, save => save.Heros[0].CurrentDecorationID = decoration);
        return GameObject.Find("Controller").GetComponent<RoyaleController>();
    }

    /// <summary>
    /// Presses the parachute the way the on-screen button does. It then runs one frame so the jump
    /// takes effect before the tank is returned.
    /// </summary>
    static Tank Drop(RoyaleController rc)
    {
        GameObject.Find("UI").GetComponent<RoyaleUIController>().ParachuteClick();
        var tank = rc.character.GetComponent<Tank>();
        // Regeneration would otherwise hide the exact life changes asserted later, such as the
        // poison multiples of ten and the 50 + 2 * 12 + 24 healing sum.
        tank.LifeRecovery = 0;
        Runtime.Frame();
        return tank;
    }

    // Runs to that second of the match with the AI standing still and hard to kill, noting each tip.
    void Until(RoyaleController rc, int second)
    {
        // The loop steps 0.5 s and checks afterwards, so it can overshoot the target. For example,
        // from 33.8 a call to Until(rc, 34) runs once and stops near 34.3.
        while (rc.timeCache < second)
        {
            Runtime.Run(0.5f);
            // Only still-enabled enemies are handled, so each AI is frozen once, on the first poll
            // after it appears. AI that drop later are caught on a later poll.
            foreach (var e in GameObject.FindGameObjectsWithTag("Enemy").Select(g => g.GetComponent<Enemy>()).Where(e => e.enabled))
            {
                e.enabled = false;
                // Very high life keeps bombs and poison from killing the AI, so survivor counts
                // and the match end stay under the test's control.
                e.LifeBase = e.Life = 10000;
            }
            var text = Tip();
            // Only a change from the last recorded tip is added, so a long-lived tip is not
            // repeated on every half-second poll.
            if (text != null && (tips.Count == 0 || tips.Last() != text))
            {
                tips.Add(text);
            }
        }
    }

    [Fact]
    public void PlayerRidesTheAircraftThenParachutesAndTheAiDropInOverTime()
    {
        // The asserts read shows[1] to shows[3]. These are the snapshots taken four seconds aboard
        // the aircraft, right after parachuting and pressing fire, and 34 s later.
        using (var run = PlayerRun.Returning())
        {
            var shows = run.Shows(PlayerRun.ToHub + "call UI startRoyale\nwait 4\nshow\ncall UI ParachuteClick\n" +
                "pointer down UI/FirePanel 0 0\nshow\nwait 34\nshow", "--offline");
            Assert.Contains("btnParachute: button", shows[1]);
            // "10 left" is the player plus nine AI. The last assertion counts those nine AI as
            // "Enemy-" lines once all have dropped.
            Assert.Contains("txtLastPerson: \"10 left\"", shows[1]);
            Assert.Contains("smallMap: [small-map]  size 200x200\n    SmallMapItem(Clone): [small-map-tank]", shows[1]);
            Assert.DoesNotContain("btnExpress", shows[1]);
            Assert.DoesNotContain("uiCanvas", shows[1]);
            Assert.DoesNotContain("btnParachute", shows[2]);
            Assert.Contains("btnExpress: button", shows[2]);
            Assert.Contains("Tanks/Tank1(Clone)/uiCanvas\n  nicName: \"Ace\"", shows[2]);
            Assert.DoesNotContain("slider", shows[2]);
            // Fewer than nine enemy lines just after the jump means some AI are still aboard and
            // drop later.
            Assert.True(shows[2].Split('\n').Count(l => l.StartsWith("Enemy-")) < 9);
            Assert.Equal(9, shows[3].Split('\n').Count(l => l.StartsWith("Enemy-")));
        }
    }

    [Fact]
    public void TankWearsTheDefaultDecorationUntilItLandsAndDropsAtTheLatestAt35()
    {
        var rc = Royale(3);
        // Lifting the aircraft by 10 keeps the tank in the air after Drop, so the decoration worn
        // while falling can be checked.
        GameObject.FindGameObjectWithTag("Aircraft").transform.position += new Vector3(0, 10, 0);
        var tank = Drop(rc);
        // While falling, the tank wears decoration 7, although the save asked for 3.
        Assert.Equal("Decorations/Decoration7(Clone)", tank.m_AttachedDecoration.name);
        Assert.False(tank.isLand);
        // Moving the tank to the origin grounds it, and a single 0.1 s step is enough to land it
        // and swap in the saved decoration 3.
        tank.transform.position = new Vector3(0, 0, 0);
        Runtime.Run(0.1f);
        Assert.True(tank.isLand);
        Assert.Equal("Decorations/Decoration3(Clone)", tank.m_AttachedDecoration.name);

        // This fresh load never presses the parachute. The player must still be aboard at 34 s and
        // must have been dropped and landed by 36 s.
        rc = Royale();
        Until(rc, 34);
        Assert.Null(rc.character);
        Until(rc, 36);
        Assert.Equal(RoyaleState.TipRefresh, rc.royaleState);
        Assert.True(rc.character.GetComponent<Tank>().isLand);
    }

    [Fact]
    public void PropsLieAroundTheBuildingsAndArePickedUpToTheirCarryCount()
    {
        var rc = Royale();
        var props = GameObject.FindGameObjectsWithTag("Prop");
        // Every prop must lie within 30 units of at least one building point.
        Assert.All(props, p => Assert.Contains(rc.bulidingPoints, b => Vector3.Distance(b.transform.position, p.transform.position) <= 30));
        foreach (var id in new[] { 4, 5, 6 })
        {
            // Healing props 4, 5 and 6 are placed six each, while the shell prop (ID 1) varies in
            // number between runs.
            Assert.Equal(6, props.Count(p => p.GetComponent<RoyaleProp>().ID == id));
        }
        var shells = props.Where(p => p.GetComponent<RoyaleProp>().ID == 1).ToList();
        Assert.InRange(shells.Count, 2, 16);

        var tank = Drop(rc);
        // Holding fire with no shells carried must not show the tank's slider.
        Pointer("down", 100);
        Assert.False(tank.slider.gameObject.activeSelf);
        // Four units from the shell is inside pickup range. After half a second the prop is
        // destroyed, which Unity's == null check reports.
        tank.transform.position = shells[0].transform.position + new Vector3(4, 0, 0);
        Runtime.Run(0.5f);
        Assert.True(shells[0] == null);
        // One shell pickup gives 10 shells.
        Assert.Equal(10, tank.propDic[1]);
        Assert.Equal("prop-collect", tank.propAudioSource.clip.name);
        Assert.Equal("Shells", Text("UI/restorePanel/RestoreButton(Clone)/txtTitle"));
        Assert.Equal("10", Text("UI/restorePanel/RestoreButton(Clone)/txtCount"));
        Pointer("down", 100);
        Assert.True(tank.slider.gameObject.activeSelf);
        // Releasing fire spends one shell, so the count drops from 10 to 9.
        Pointer("up", 100);
        Runtime.Frame();
        Assert.Equal("9", Text("UI/restorePanel/RestoreButton(Clone)/txtCount"));

        // The count goes 9 + 100 and then + 10, yet lands at 60. Shells are therefore capped at 60
        // however much is added.
        tank.AddRoyaleProp(1, 100);
        tank.AddRoyaleProp(1, 10);
        Assert.Equal(60, tank.propDic[1]);
        tank.transform.position = shells[1].transform.position + new Vector3(4, 0, 0);
        Runtime.Run(0.5f);
        // At the cap, walking onto the second shell leaves it on the ground.
        Assert.True(shells[1] != null);
    }

    [Fact]
    public void HealingPropsWorkOnlyBelowFullLife()
    {
        var tank = Drop(Royale());
        // At full life, prop 4 cannot be used, and UseProp does not even create an entry for it.
        Assert.False(tank.PropCanUse(4));
        tank.UseProp(4);
        Assert.False(tank.propDic.ContainsKey(4));
        foreach (var id in new[] { 4, 5, 6 })
        {
            for (int i = 0; i < 6; i++)
            {
                tank.AddRoyaleProp(id, 1);
            }
        }
        Runtime.Frame();
        var buttons = GameObject.Find("UI/restorePanel").GetComponentsInChildren<RestoreButton>();
        Assert.Equal(new[] { "Repair Kit", "Field Repair", "Overhaul Kit" }, buttons.Select(b => b.txtTitle.text));
        // Six of each were added but the counts read 5, 3 and 2, so each healing prop has its own
        // carry cap.
        Assert.Equal(new[] { "5", "3", "2" }, buttons.Select(b => b.txtCount.text));
        buttons[0].PropClick();
        // A click at full life spends nothing.
        Assert.Equal(5, tank.propDic[4]);
        // After the damage, one click on each button spends one of each prop: 5 to 4, 3 to 2 and 2
        // to 1.
        tank.AddLife(-100);
        foreach (var b in buttons)
        {
            b.PropClick();
        }
        Assert.Equal(new[] { 50, 4, 2, 1 }, new[] { tank.Life, tank.propDic[4], tank.propDic[5], tank.propDic[6] });
        // Two of the props leave buffs worth 12 and 24.
        Assert.Equal(new[] { 12, 24 }, tank.Buffs.Select(b => b.value));
        Runtime.Run(2.1f);
        // After 2.1 s, life has gained two ticks of the 12 buff and one of the 24 buff on top of
        // the 50.
        Assert.Equal(50 + 2 * 12 + 24, tank.Life);
        // One more use takes prop 6 from 1 to 0. After that PropCanUse is false, and a further
        // UseProp leaves the count at 0 rather than below it.
        tank.UseProp(6);
        Assert.False(tank.PropCanUse(6));
        tank.UseProp(6);
        Assert.Equal(0, tank.propDic[6]);
    }

    [Fact]
    public void SafeZoneAndBombsComeAndGoOnTimeAndPoisonTakesTenLifeEachSecond()
    {
        var rc = Royale();
        var tank = Drop(rc);
        // Very high life keeps bombs and poison from ending the run before the 246 s checks.
        tank.LifeBase = tank.Life = 10000;
        Until(rc, 41);
        var bomb = GameObject.FindGameObjectWithTag("BombPlace");
        // The bomb area's outline is drawn with 37 points.
        Assert.Equal(37, bomb.GetComponent<LineRenderer>().positionCount);
        Until(rc, 45);
        Assert.Equal("small-map-bomb", GameObject.Find("UI/smallMapCircle/BombCircleImage(Clone)").GetComponent<Image>().sprite.name);
        Assert.Contains(Runtime.Roots(), g => g.name == "Explosions/Shell(Clone)");
        Until(rc, 61);
        Assert.Null(GameObject.FindGameObjectWithTag("BombPlace"));
        Until(rc, 76);
        var zone = GameObject.FindGameObjectWithTag("SafePlace");
        Assert.Equal(120, zone.GetComponent<SafePlace>().r);
        var center = zone.transform.position;
        // Placing the tank 125 from the centre puts it 5 outside the first radius of 120.
        tank.transform.position = center + new Vector3(125, 0, 0);
        Until(rc, 110);
        // No life is lost up to 110 s, so the poison is not yet active even outside the zone.
        Assert.Equal(10000, tank.Life);
        Until(rc, 126);
        // By 126 s, the loss is a multiple of ten between 40 and 100, which means four to ten
        // poison ticks of 10 each.
        Assert.Equal(0, (10000 - tank.Life) % 10);
        Assert.InRange(tank.Life, 10000 - 100, 10000 - 40);
        // Each following 40 s shrinks the zone, 120 to 80 to 40. The zone object and the
        // controller's radius must agree at each step.
        foreach (var r in new[] { 80, 40 })
        {
            Until(rc, rc.timeCache + 40);
            Assert.Equal(r, GameObject.FindGameObjectWithTag("SafePlace").GetComponent<SafePlace>().r);
            Assert.Equal(r, rc.realSafePlaceRadius);
        }
        // At the centre, inside the 40-radius zone, life must not change between 215 and 230 s.
        tank.transform.position = center;
        Until(rc, 215);
        int life = tank.Life;
        Until(rc, 230);
        Assert.Equal(life, tank.Life);
        // By 246 s the zone is gone, and poison reaches the tank even at the old centre.
        Until(rc, 246);
        Assert.Null(GameObject.FindGameObjectWithTag("SafePlace"));
        Assert.True(rc.isSafePlaceDisappear);
        Assert.True(tank.Life < life);
        // The expected tips are text IDs looked up through GameData.getText. They must match, in
        // order, every distinct tip recorded by the Until calls in this test.
        Assert.Equal(new[] { "162", "146", "163", "150", "147", "151", "148", "152", "148", "152", "149", "153" }.Select(GameData.getText), tips);
    }

    [Fact]
    public void LosingRanksBySurvivorsAndSavesTheRewards()
    {
        var rc = Royale();
        // At 37 s the forced drop at 35 has happened, so rc.character exists.
        Until(rc, 37);
        var tank = rc.character.GetComponent<Tank>();
        tank.TakeDamage(tank.Life, null);
        Runtime.Run(3.5f);
        // Rank 10 of 10 with nine AI still alive gives 5 gold and -1 star, matching
        // GetSortGold(10) and GetSortRank(10) with no kills.
        Assert.Equal(new[] { "Better luck next time!", "Rank 10/10", "Kills: 0", "5", "-1", "Private Lv2" },
            new[] { "txtDes", "txtRank", "txtKill", "txtGetGold", "txtGetStar", "txtJuxian" }.Select(t => Text("GameEndUI/gameEndDataPanel/" + t)));
        Assert.Null(GameObject.Find("UI"));
        var save = GlobalManager.getUserData();
        // Gold 105 is the save's 100 plus the 5 earned. Rank stays 0 despite the -1 star, so rank
        // does not go below zero.
        Assert.Equal(new[] { 105, 0, 1, 1, 0, 0 }, new[] { save.Gold, save.Rank, save.TotalPlayCount, save.TotalFailureCount, save.ChickenCount, save.TotalMVPCount });

        var shared = Path.Combine(Application.persistentDataPath, "shared");
        // Files are counted before sharing, so a folder already holding images does not matter,
        // and exactly one new file is expected.
        int count = Directory.Exists(shared) ? Directory.GetFiles(shared).Length : 0;
        GameObject.Find("GameEndUI/gameEndDataPanel").GetComponent<RoyaleGameEndDataPanel>().OnShareButtonClick(1);
        Runtime.Frame();
        Assert.Equal(count + 1, Directory.GetFiles(shared).Length);
        Assert.NotNull(GameObject.Find("GameEndUI/gameEndDataPanel/uiPanel"));
        GameObject.Find("GameEndUI/gameEndDataPanel").GetComponent<RoyaleGameEndDataPanel>().ButtonAgainClick();
        Runtime.Run(1);
        // Playing again loads a new scene, so the controller found afterwards is a different
        // instance.
        Assert.NotEqual(rc, GameObject.Find("Controller").GetComponent<RoyaleController>());
    }

    [Fact]
    public void LastTankStandingWinsTheChickenAndMvp()
    {
        var rc = Royale();
        Until(rc, 37);
        var tank = rc.character.GetComponent<Tank>();
        foreach (var e in GameObject.FindGameObjectsWithTag("Enemy"))
        {
            // Each AI is killed with the player named as attacker, so the player is credited with
            // nine kills.
            e.GetComponent<Enemy>().TakeDamage(e.GetComponent<Enemy>().Life, tank);
        }
        Runtime.Run(8.5f);
        // 105 gold is rank 1's 60 plus 5 for each of the 9 kills, the same per-kill rate shown in
        // the last test.
        Assert.Equal(new[] { "Last one standing: you win!", "Rank 1/10", "Kills: 9", "105", "1" },
            new[] { "txtDes", "txtRank", "txtKill", "txtGetGold", "txtGetStar" }.Select(t => Text("GameEndUI/gameEndDataPanel/" + t)));
        var save = GlobalManager.getUserData();
        // 205 is the save's 100 plus the 105 earned.
        Assert.Equal(new[] { 205, 1, 1, 1, 1, 9 }, new[] { save.Gold, save.Rank, save.TotalSuccessCount, save.ChickenCount, save.TotalMVPCount, save.TotalKillCount });
        GameObject.Find("GameEndUI/gameEndDataPanel").GetComponent<RoyaleGameEndDataPanel>().ButtonReturnClick();
        Runtime.Run(1);
        Assert.NotNull(GameObject.Find("UI").GetComponent<MainUIController>());
    }

    [Fact]
    public void GoldAndStarsFollowTheRankAndKills()
    {
        var rc = Royale();
        // Ranks beyond 10 still earn the rank-10 amount of 5.
        Assert.Equal(new[] { 60, 40, 35, 30, 25, 20, 15, 10, 5, 5, 5 }, Enumerable.Range(1, 11).Select(rc.GetSortGold));
        Assert.Equal(new[] { 1, 1, 1, 0, 0, 0, 0, 0, -1, -1 }, Enumerable.Range(1, 10).Select(rc.GetSortRank));
        rc.totalKillCount = 3;
        // Three kills add 15 gold at any rank: 60 becomes 75 and 5 becomes 20.
        Assert.Equal(new[] { 75, 20 }, new[] { rc.GetSortGold(1), rc.GetSortGold(10) });
    }
}
