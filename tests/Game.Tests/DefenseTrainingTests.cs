/*
 * Tests the Defense and Training modes in two ways. Scripted input to the player executable covers
 * getting in from the hub. Rounds that end on AI behaviour are loaded in-process through
 * InProcess.Load, which resets the runtime, so each such test starts from the default save plus
 * its own change. Simulated time moves only through Runtime.Run or Runtime.Frame, and the
 * assertions are timed against those steps. PlayTo ends a round by clearing waves with the
 * player's tank as the killer and then felling the princess.
 */
using System;
using System.Linq;
using System.Threading;
using BelvoTix;
using RangerNet;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Issue 12: Defense and Training, both offline. The way in runs through the player; the rounds' ends,
// which wait on the AI, run in-process on the scenes of the player's table.
public class DefenseTrainingTests
{
    /// <summary>
    /// Presses the fire panel, drags 200 units up and releases; the training script sends this once
    /// for each turret mission.
    /// </summary>
    const string Fire = "pointer down UI/FirePanel 0 0\npointer drag UI/FirePanel 0 200\npointer up UI/FirePanel 0 200\n";

    static string Tip()
    {
        // Looks the tip up by its fixed prefab path and returns null while no tip is on screen.
        var tip = SceneTable.Find("UI/Prefabs/Tips(Clone)/Text");
        return tip == null ? null : tip.GetComponent<Text>().text;
    }

    static T Controller<T>() where T : ControllerBase
    {
        return GameObject.Find("Controller").GetComponent<T>();
    }

    static DefenseController Defense(Action<UserData> change = null)
    {
        InProcess.Load("Defense", ModeCategory.Defense, change);
        return Controller<DefenseController>();
    }

    static Enemy Princess()
    {
        // Single throws unless exactly one enemy-tagged object is the princess, so each call also
        // checks that.
        return GameObject.FindGameObjectsWithTag("Enemy").Select(g => g.GetComponent<Enemy>()).Single(e => e.isPrincess);
    }

    // The player's shells clear the waves until wave `until` has come out; then the princess falls.
    static void PlayTo(DefenseController cb, int until)
    {
        var tank = cb.character.GetComponent<Tank>();
        // Steps half a second at a time until the wave has reached `until` and the controller
        // reports EndMonster; once `until` is reached, that wave's enemies are left alive.
        while (cb.Wave < until || cb.defenseState != DefenseState.EndMonster)
        {
            Runtime.Run(0.5f);
            if (cb.Wave < until)
            {
                // Deals each enemy exactly its remaining life, iterating a snapshot of the list.
                // Example: PlayTo(cb, 3) kills wave 1's one enemy and wave 2's two, the three
                // kills the best-wave test expects.
                cb.enemys.ToList().ForEach(e => e.TakeDamage(e.Life, tank));
            }
        }
        // The princess dies with no attacker, and the 3.1 seconds after it let the round reach its
        // end screen.
        Princess().TakeDamage(10000, null);
        Runtime.Run(3.1f);
    }

    [Fact]
    public void DefenseOpensAtCaptainFromTheHubWithThePrincessAndTheFirstWave()
    {
        // Rank 24 is the Captain threshold that the hub's gate tip names for Defense.
        using (var run = PlayerRun.Returning(save => save.Rank = 24))
        {
            var shows = run.Shows(PlayerRun.ToHub + "axis -0.8 0.6\nwait 1.5\naxis 0 0\nwait 2.5\nshow\nwait 3\nshow\nwait 2\nshow", "--offline");
            Assert.Contains("-- scene Defense", shows[0]);
            Assert.Contains("Tips(Clone)/Text: \"Protect the princess from the waves of enemies!\"", shows[1]);
            Assert.Contains("Tips(Clone)/Text: \"Wave 1\"", shows[2]);
            Assert.Equal(1, shows[1].Split('\n').Count(l => l.StartsWith("Enemy-")));
            Assert.Equal(2, shows[3].Split('\n').Count(l => l.StartsWith("Enemy-")));
        }
    }

    [Theory]
    [InlineData(5, 3)]
    [InlineData(20, 10)]
    public void WavesGrowByOneEveryTwoUpToTenAndGetStronger(int wave, int count)
    {
        var cb = Defense();
        var princess = Princess();
        Assert.Equal(Camp.Red, princess.Camp);
        Assert.Equal(0, princess.ShootSpeed);
        Assert.Equal(Camp.Red, cb.character.GetComponent<Tank>().Camp);
        // The wave is set directly, and 16 simulated seconds let enemies with that wave's numbers
        // come out; wave 5 expects 3, wave 20 the cap of 10.
        cb.Wave = wave;
        Runtime.Run(16);
        Assert.Equal(count, cb.enemys.Count);
        foreach (var e in cb.enemys)
        {
            // The rate grows from 0.5 by 0.035 per wave: wave 5 gives 0.675, wave 20 gives 1.2,
            // checked to four decimals.
            Assert.Equal(0.5f + wave * 0.035f, e.abilityRate, 4);
            // Accuracy falls from 15 by one per wave and stops at zero: wave 5 gives 10, wave 20
            // gives 0.
            Assert.Equal(Math.Max(0, 15 - wave), e.shootAccuracy);
            Assert.Equal((int)(GameData.getSingleData<EnemyData>(e.ID).Life * e.abilityRate), e.LifeBase);
        }
    }

    [Fact]
    public void AClearedWaveStartsTheNextWithItsTip()
    {
        var cb = Defense();
        Runtime.Run(3.5f);
        Assert.Equal("Wave 1", Tip());
        PlayTo(cb, 2);
        Assert.Equal(2, cb.Wave);
    }

    [Fact]
    public void AFallenPrincessEndsTheRoundThoughTheWaveIsCleared()
    {
        var cb = Defense();
        while (cb.defenseState != DefenseState.EndMonster)
        {
            Runtime.Run(0.5f);
        }
        Princess().TakeDamage(10000, null);
        // One frame lets the princess's death be handled before the wave is cleared; clearing
        // first is the case that moves on to the next wave.
        Runtime.Frame();
        var tank = cb.character.GetComponent<Tank>();
        cb.enemys.ToList().ForEach(e => e.TakeDamage(e.Life, tank));
        Runtime.Run(0.5f);
        Assert.Equal(DefenseState.End, cb.defenseState);
    }

    [Theory]
    [InlineData(5, 5)]
    [InlineData(1, 2)]
    public void TheBestWaveIsKeptUploadedAndShownWithTheKills(int best, int kept)
    {
        using (new Serving())
        {
            // Seeds the server with an entry for "me", the user ID InProcess.Load sets, whose last
            // value is the earlier best that List later reports as Damage.
            Assert.True(ApiManager.Create("me", "Ace", "", 1, 0, 0, best));
            var cb = Defense(save =>
            {
                save.Wave = best;
                save.TotalKillCount = 4;
                save.DeviceID = "me";
            });
            // Reaching wave 3 means two waves held; the kept best is the larger value, so best 5
            // stays 5 and best 1 becomes 2.
            PlayTo(cb, 3);
            var save2 = GlobalManager.getUserData();
            Assert.Equal(kept, save2.Wave);
            Assert.Equal(7, save2.TotalKillCount);
            Assert.False(GameObject.Find("UI"));
            Assert.Equal("You held out for 2 waves", SceneTable.Find("GameEndUI/defenseSuccessPanel/txtResult").GetComponent<Text>().text);
            Assert.Equal("Kills: 3", SceneTable.Find("GameEndUI/defenseSuccessPanel/txtKill").GetComponent<Text>().text);
            // The upload finishes asynchronously, so this polls up to 50 times at 100 ms before
            // the final check.
            for (int i = 0; i < 50 && ApiManager.List(3).Single().Damage != kept; i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal(kept, ApiManager.List(3).Single().Damage);
        }
    }

    [Fact]
    public void AfterTheRoundPlayAgainStartsOverAndReturnGoesToTheHub()
    {
        var cb = Defense();
        // Destroying the player's tank at once ends the round with no wave held.
        cb.character.GetComponent<Tank>().TakeDamage(10000, null);
        Runtime.Run(9);
        var panel = SceneTable.Find("GameEndUI/defenseSuccessPanel").GetComponent<DefenseSuccessPanel>();
        Assert.Equal("You held out for 0 waves", panel.txtResult.text);
        panel.ButtonAgainClick();
        Runtime.Run(0.5f);
        var again = Controller<DefenseController>();
        Assert.NotSame(cb, again);
        Assert.NotNull(again.character);
        again.character.GetComponent<Tank>().TakeDamage(10000, null);
        Runtime.Run(9);
        SceneTable.Find("GameEndUI/defenseSuccessPanel").GetComponent<DefenseSuccessPanel>().ButtonReturnClick();
        Runtime.Run(0.5f);
        Assert.NotNull(GameObject.Find("UI").GetComponent<MainUIController>());
    }

    [Fact]
    public void TrainingMissionsRunFromTheFirstStartAndCancelLeaves()
    {
        // A new run has no save, so the first start goes through Loading straight into Training.
        using (var run = new PlayerRun())
        {
            var shows = run.Shows(PlayerRun.ToHub + "show\naxis 0 1\nwait 1.4\naxis 0 0\nshow\nwait 3\nshow\n" +
                Fire + "wait 1\nshow\nwait 3\nshow\n" + Fire + "wait 4\nshow\ncall UI CancelButtonClick\nwait 1.5", "--offline");
            Assert.Contains("-- scene Loading\n-- scene Training", shows[0]);
            Assert.Contains("txtTitle: \"Mission 1: drive into the marked area.\"\n  missionHand0: [hand]", shows[1]);
            Assert.Contains("txtTitle: \"\"", shows[2]);
            Assert.Contains("Tips(Clone)/Text: \"Mission complete!\"", shows[2]);
            Assert.Contains("txtTitle: \"Mission 2: destroy the first turret.\"\n  missionHand1: [hand]", shows[3]);
            Assert.Contains("Tips(Clone)/Text: \"Mission complete!\"", shows[4]);
            Assert.Contains("txtTitle: \"Mission 3: destroy the second turret.\"", shows[5]);
            Assert.Contains("txtTitle: \"Mission 4: defeat the enemy tank.\"", shows[6]);
            Assert.Contains("\nEnemy-", shows[6]);
            Assert.Contains("-- scene Main", shows[6]);
            // Training stays unrecorded because mission 4 was cancelled, not won.
            Assert.Equal(0, run.Save.IsTraining);
        }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheLastMissionRecordsTheTrainingOnlyWhenWon(bool win)
    {
        InProcess.Load("Training", ModeCategory.Training);
        var cb = Controller<TrainingController>();
        // Killing the turret directly, then 3.1 seconds, skips ahead to the tank duel.
        GameObject.Find("Turret1").GetComponent<TrainingTurret>().Dead();
        Runtime.Run(3.1f);
        Assert.True(cb.IsPKStart);
        var tank = cb.character.GetComponent<Tank>();
        var enemy = cb.enemys.Single();
        Assert.Equal(0.5f, enemy.abilityRate);
        if (win)
        {
            enemy.TakeDamage(enemy.Life, tank);
        }
        else
        {
            tank.TakeDamage(tank.Life, enemy);
        }
        Runtime.Run(3);
        Assert.Equal(win ? "Mission complete!" : "Defeated", Tip());
        // Only a won duel sets IsTraining to 1.
        Assert.Equal(win ? 1 : 0, GlobalManager.getUserData().IsTraining);
        Runtime.Run(4.5f);
        Assert.NotNull(GameObject.Find("UI").GetComponent<MainUIController>());
    }

    [Fact]
    public void FinishedTrainingOpensTheOfflineBuilding()
    {
        using (var run = PlayerRun.Returning(save => save.IsTraining = 1))
        {
            // Axis 1 0 shows "Finish the training first." to an untrained save in the hub tests;
            // with IsTraining 1 it loads Melee.
            var t = run.Run(PlayerRun.ToHub + "axis 1 0\nwait 2.5\naxis 0 0\nwait 3\nshow");
            Assert.Contains("-- scene Loading\n-- scene Melee", t);
            Assert.Contains("txtLastTime", t);
            Assert.DoesNotContain("Finish the training first.", t);
        }
    }
}
