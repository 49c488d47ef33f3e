/*
 * Tests the offline Team match. The first three tests drive a player run by script through the hub
 * into the match and read the transcript. The rest load the Team scene in-process through Team,
 * which freezes the five AI tanks. Those tests then move tanks, call capture RPCs, or set the
 * match scores directly through SetScores, and step the runtime to check captures, scoring,
 * respawns and the results screens. Point finds a resource point by ID.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using BelvoTix;
using RangerNet;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static InProcess;

// Issue 10: the offline Team match. The screen runs through the player; the world (camps, points,
// scores, results) runs in-process on the Team scene of the player's table.
public class TeamTests
{
    /// <summary>
    /// Start opens the Team match from the hub and waits 3 s. One script repeats it to re-enter the
    /// match after each way of leaving.
    /// </summary>
    const string Start = "call UI startTeam\nwait 3\n", ToTeam = PlayerRun.ToHub + Start;

    // The scene at 3 s, when the resource points come, with its five AI tanks standing still.
    static TeamController Team(int rank = 0)
    {
        // The save's rank is set here; the results tests use rank 5 to see it move up or down.
        InProcess.Load("Team", ModeCategory.Team, save => save.Rank = rank);
        var cb = GameObject.Find("Controller").GetComponent<TeamController>();
        // Disabled AI neither move nor shoot, so captures and life depend only on what each test
        // does.
        cb.enemys.ForEach(e => e.enabled = false);
        Runtime.Run(2);
        return cb;
    }

    static ResourcePoint Point(int id)
    {
        // Single fails unless exactly one resource point has the ID.
        return GameObject.FindGameObjectsWithTag("ResourcePoint").Select(p => p.GetComponent<ResourcePoint>()).Single(p => p.ID == id);
    }

    static void SetScores(int red, int blue)
    {
        // Match scores live in the room's custom properties under TeamRed and TeamBlue, so setting
        // them lets a test jump straight to any score.
        RangerNetwork.room.SetCustomProperties(new Hashtable { { "TeamRed", red }, { "TeamBlue", blue } });
    }

    [Fact]
    public void BuildingThreeStartsTheMatchWithBothScoresAndTheGuide()
    {
        using (var run = PlayerRun.Returning(save => save.Rank = 12))
        {
            // The save has rank 12. The run drives left for 1.5 s, stops, and then shows the
            // opening match screen.
            var t = run.Run(PlayerRun.ToHub + "axis -1 0\nwait 1.5\naxis 0 0\nwait 3\nshow", "--offline");
            Assert.Contains("-- scene Loading\n-- scene Team", t);
            Assert.Contains("txtTeamScoreRed: \"0\"\n  txtTeamScoreBlue: \"0\"\n  txtRedPointCount: \"0\"\n  txtBluePointCount: \"0\"", t);
            Assert.Contains("Tips(Clone)/Text: \"Capture the resource points! The first team to 100 points wins.\"", t);
            // Five "Enemy-" lines are the five AI tanks, three blue and two red.
            Assert.Equal(5, t.Split('\n').Count(l => l.StartsWith("Enemy-")));
        }
    }

    [Fact]
    public void DrivingIntoAPointRunsTheBarThenTakesItAndScores()
    {
        using (var run = PlayerRun.Returning())
        {
            // (-0.2588, 0.9659) is a unit-length stick direction 15 degrees off the vertical axis
            // toward negative x. Driving that way for 3.6 s reaches a point.
            var shows = run.Shows(ToTeam + "axis -0.2588 0.9659\nwait 3.6\naxis 0 0\nwait 1\nshow\nwait 1.8\nshow\nwait 3\nshow", "--offline");
            // Capture takes 2 s, so a bar at 0.65 means about 1.3 s spent inside.
            Assert.Contains("txtRedPointCount: \"0\"\n  txtBluePointCount: \"0\"\n  occupationProcessBar/processImage: fill 0.65", shows[1]);
            Assert.Contains("Tips(Clone)/Text: \"<color=#FF0000B0>Red</color> captured point B\"", shows[2]);
            Assert.Contains("txtTeamScoreRed: \"1\"\n  txtTeamScoreBlue: \"0\"\n  txtRedPointCount: \"1\"", shows[3]);
        }
    }

    [Fact]
    public void SetPanelCancelAndPauseLeaveForTheHub()
    {
        using (var run = PlayerRun.Returning())
        {
            // The script leaves the match three ways: Escape then Return on the set panel, the
            // Cancel button, and an application pause. It starts a new match before each of the
            // last two.
            var t = run.Run(ToTeam + "key Escape\nwait 0.1\nshow\ncall UI/setPanel Return\nwait 2\n" + Start +
                "call UI CancelButtonClick\nwait 2\n" + Start + "pause on\npause off\nwait 2\nshow", "--offline");
            Assert.Contains("setPanel/btnCancel: button\n    Text: \"Return\"\n  setPanel/btnClose: button\n    Text: \"Resume\"", t);
            // Four "-- scene Main" lines: one from the first walk to the hub and one for each of
            // the three exits.
            Assert.Equal(4, t.Split(new[] { "-- scene Main" }, StringSplitOptions.None).Length - 1);
            // The last hub snapshot still shows 100 gold, so leaving early pays nothing.
            Assert.Contains("txtGold: \"100\"", t.Substring(t.LastIndexOf("> show", StringComparison.Ordinal)));
        }
    }

    [Fact]
    public void CampsFillEvenlyAtTheirBirthPointsInTheirColoursAndSpareTheirOwn()
    {
        var cb = Team();
        var me = cb.character.GetComponent<Tank>();
        Assert.Equal(Camp.Red, me.Camp);
        Assert.InRange(Vector3.Distance(me.transform.position, cb.redBirthPoint.transform.position), 0, 7.1f);
        // Two red AI plus the player make three on each side.
        Assert.Equal(2, cb.enemys.Count(e => e.Camp == Camp.Red));
        Assert.Equal(3, cb.enemys.Count(e => e.Camp == Camp.Blue));
        foreach (var tank in cb.enemys.Cast<Tank>().Concat(new[] { me }))
        {
            var colour = tank.Camp == Camp.Red ? Color.red : Color.blue;
            Assert.Equal(colour, tank.turrentMat.GetComponent<Renderer>().material.color);
            Assert.Equal(colour, tank.bodyMat.GetComponent<Renderer>().material.color);
            var birth = tank.Camp == Camp.Red ? cb.redBirthPoint : cb.blueBirthPoint;
            // Every tank has its camp's colour on turret and body and starts within 20 of its
            // camp's birth point.
            Assert.InRange(Vector3.Distance(tank.transform.position, birth.transform.position), 0, 20);
        }
        var mate = cb.enemys.First(e => e.Camp == Camp.Red);
        var foe = cb.enemys.First(e => e.Camp == Camp.Blue);
        int life = mate.Life;
        mate.TakeDamage(10, me);
        foe.TakeDamage(10, mate);
        // Damage from a teammate is ignored, while the same damage from an enemy lands.
        Assert.Equal(life, mate.Life);
        Assert.Equal(foe.LifeBase - 10, foe.Life);
    }

    [Fact]
    public void APointFallsAfterTwoSecondsInsideAndHoldsForItsTenSecondProtection()
    {
        var cb = Team();
        var me = cb.character.GetComponent<Tank>();
        var b = Point(2);
        var bar = GameObject.Find("UI").GetComponent<TeamUIController>().occupationProcessBar;
        Assert.False(bar.activeSelf);
        // Three units from point B (ID 2) is inside capture range.
        me.transform.position = b.transform.position + new Vector3(3, 0, 0);
        Runtime.Run(1.9f);
        Assert.Equal(Camp.None, b.camp);
        Assert.True(bar.activeSelf);
        // After 1.9 s the bar is at 1.9 / 2 = 0.95, checked to one decimal place.
        Assert.Equal(0.95f, bar.GetComponent<OccupationProcessBar>().processImage.fillAmount, 1);
        Runtime.Run(1.2f);
        Assert.Equal(Camp.Red, b.camp);
        Assert.False(bar.activeSelf);
        Assert.Same(b.redMaterial, b.GetComponent<Renderer>().material);
        Assert.Equal("<color=#FF0000B0>Red</color> captured point B", Tip());

        var foe = cb.enemys.First(e => e.Camp == Camp.Blue);
        foe.transform.position = b.transform.position - new Vector3(3, 0, 0);
        // The point holds for its 10 s protection even with a blue tank inside. Two seconds more
        // lets blue take it.
        Runtime.Run(10.5f);
        Assert.Equal(Camp.Red, b.camp);
        Runtime.Run(2);
        Assert.Equal(Camp.Blue, b.camp);
        Assert.Same(b.blueMaterial, b.GetComponent<Renderer>().material);
        Assert.Equal("<color=#000CFFB0>Blue</color> captured point B", Tip());
        // After blue's protection ends, the player is still beside the point, so the bar shows
        // again.
        Runtime.Run(10.5f);
        Assert.True(bar.activeSelf);
        me.transform.position = new Vector3(0, 0, 30);
        Runtime.Frame();
        Assert.False(bar.activeSelf);
    }

    [Fact]
    public void EachOwnedPointScoresEveryTwoSecondsUpToTheCap()
    {
        Team();
        var scores = RangerNetwork.room.CustomProperties;
        Point(2).OccupiedRPC(new object[] { Camp.Red });
        Point(3).OccupiedRPC(new object[] { Camp.Blue });
        // Each owned point adds 1 every 2 s, so after 4 s each camp has 2.
        Runtime.Run(4);
        Assert.Equal(2, scores["TeamRed"]);
        Assert.Equal(2, scores["TeamBlue"]);
        Runtime.Run(1);
        Assert.Equal(scores["TeamRed"].ToString(), Text("UI/txtTeamScoreRed"));
        Assert.Equal(scores["TeamBlue"].ToString(), Text("UI/txtTeamScoreBlue"));
        Assert.Equal("1", Text("UI/txtBluePointCount"));
        Point(1).OccupiedRPC(new object[] { Camp.Red });
        // Red now owns points 1 and 2 and gains 2 each tick: 97 becomes 99, and the next tick
        // stops at 100 instead of 101.
        SetScores(97, 0);
        Runtime.Run(2);
        Assert.Equal(99, scores["TeamRed"]);
        Runtime.Run(2);
        Assert.Equal(100, scores["TeamRed"]);
    }

    [Fact]
    public void TheDeadRespawnAtTheirCampsBirthPoint()
    {
        var cb = Team();
        var me = cb.character.GetComponent<Tank>();
        var foe = cb.enemys.First(e => e.Camp == Camp.Blue);
        foe.TakeDamage(foe.Life, me);
        me.TakeDamage(me.Life, foe);
        // A dead tank's object is switched off until it respawns.
        Assert.False(me.gameObject.activeSelf);
        Runtime.Run(2.9f);
        // Three seconds is the respawn delay. At 2.9 s neither the foe nor the reset panel is
        // back, and by 3.1 s both are.
        Assert.Null(GameObject.Find("UI/resetPanel"));
        Runtime.Run(0.2f);
        Assert.True(foe.gameObject.activeSelf);
        Assert.InRange(Vector3.Distance(foe.transform.position, cb.blueBirthPoint.transform.position), 0, 7.1f);
        me.transform.position = Vector3.zero;
        // The player respawns only through the reset panel. It comes back at full life near the
        // red birth point, even though it was moved to the origin.
        GameObject.Find("UI/resetPanel").GetComponent<ResetPanel>().ResetButtonClick();
        Assert.True(me.gameObject.activeSelf);
        Assert.Equal(me.LifeBase, me.Life);
        Assert.InRange(Vector3.Distance(me.transform.position, cb.redBirthPoint.transform.position), 0, 7.1f);
    }

    [Theory]
    [InlineData(100, 40, "Your team wins!", 35, 6, 2, 0)]
    [InlineData(40, 100, "Your team loses", 5, 4, 1, 10)]
    [InlineData(100, 100, "Draw", 15, 5, 1, 15)]
    public void ACampAtAHundredEndsTheMatchWithTheResultsOfTheCamps(int red, int blue, string title, int gold, int rank, int level, int experience)
    {
        // Rank 5 is used so that a win, loss or draw moves the rank to 6, 4 or 5, with the level
        // and experience in the data row.
        var cb = Team(5);
        var me = cb.character.GetComponent<Tank>();
        var foe = cb.enemys.First(e => e.Camp == Camp.Blue);
        // Player 50 and foe 30 make the player the winning camp's MVP and the foe the losing
        // camp's MVP. A draw shows no MVP.
        me.TotalScore = 50;
        foe.TotalScore = 30;
        var save = GlobalManager.getUserData();
        int gold0 = save.Gold;
        SetScores(red, blue);
        Runtime.Run(2.5f);
        Assert.Null(GameObject.Find("UI"));
        Assert.Equal(title, Text("GameEndUI/gameEndPanel/txtTitle"));
        Assert.Equal(gold.ToString(), Text("GameEndUI/gameEndPanel/txtGoldCount"));
        Assert.Equal(red.ToString(), Text("GameEndUI/gameEndDataPanel/txtRedScore"));
        Assert.Equal(blue.ToString(), Text("GameEndUI/gameEndDataPanel/txtBlueScore"));
        var boards = GameObject.Find("GameEndUI/gameEndDataPanel/teamDataContentPanel").GetComponentsInChildren<TeamScoreBoardPanel>();
        var rows = boards.Select(b => b.content.GetComponentsInChildren<TeamGameEndDataPanelItem>().ToList()).ToList();
        Assert.Contains(rows[0], r => r.txtName.text == "Ace" && r.txtScore.text == "50" && r.currentImage.gameObject.activeSelf);
        // Each camp's board lists three rows: the player or a foe plus two more.
        Assert.Equal(new[] { 3, 3 }, rows.Select(r => r.Count));
        var mvps = rows.SelectMany(r => r).Where(r => r.labMVP.gameObject.activeSelf).Select(r => r.txtName.text);
        Assert.Equal(red > blue ? new[] { "Ace" } : red < blue ? new[] { foe.NickName } : new string[0], mvps);
        Assert.Equal(gold0 + gold, save.Gold);
        Assert.Equal(new[] { rank, level, experience }, new[] { save.Rank, save.Level, save.Experience });
        Assert.Equal(rank == 6 ? "Corporal" : "Private", Text("GameEndUI/gameEndRankPanel/labRank"));
        // The star sprite cycles by rank % 6, so rank 6 shows star-0 and the title changes to
        // Corporal.
        Assert.Equal("star-" + rank % 6, GameObject.Find("GameEndUI/gameEndRankPanel/iconRankStar").GetComponent<Image>().sprite.name);
        Assert.Equal(new[] { 1, red > blue ? 1 : 0, red > blue ? 0 : 1 }, new[] { save.TotalPlayCount, save.TotalSuccessCount, save.TotalFailureCount });
    }

    [Fact]
    public void EachCampWinsLosesOrDrawsByBothScores()
    {
        // GetPlayerGameResult is not public, so it is reached by reflection on a controller
        // created without loading a scene.
        var result = typeof(TeamController).GetMethod("GetPlayerGameResult", BindingFlags.Instance | BindingFlags.NonPublic);
        var cb = new GameObject("Controller").AddComponent<TeamController>();
        Func<Camp, int, int, PlayerGameResult> of = (camp, red, blue) => (PlayerGameResult)result.Invoke(cb, new object[] { camp, blue, red });
        Assert.Equal(PlayerGameResult.Defeat, of(Camp.Blue, 100, 99));
        Assert.Equal(PlayerGameResult.Vitory, of(Camp.Blue, 40, 100));
        Assert.Equal(PlayerGameResult.Fair, of(Camp.Blue, 100, 100));
        // A tank with no camp gets no result, whatever the scores.
        Assert.Equal(PlayerGameResult.None, of(Camp.None, 100, 0));
    }

    [Theory]
    [InlineData(60, 40, false)]
    [InlineData(40, 60, true)]
    public void TheSuccessPanelShowsTheBlueCampsOwnOutcome(int red, int blue, bool won)
    {
        var cb = Team(5);
        // Switching the player to blue before setting the scores makes the panel show blue's
        // outcome. A blue win moves rank 5 to 6, and a loss moves it to 4.
        cb.character.GetComponent<Tank>().Camp = Camp.Blue;
        SetScores(red, blue);
        var tuc = GameObject.Find("UI").GetComponent<TeamUIController>();
        tuc.ShowTeamSuccessPanel();
        var panel = tuc.teamSuccessPanel.GetComponent<TeamSuccessPanel>();
        Assert.Equal(new[] { won, !won }, new[] { panel.successPanel.activeSelf, panel.failurePanel.activeSelf });
        Assert.Equal(won ? 6 : 4, GlobalManager.getUserData().Rank);
        Assert.Equal(GameData.getText(won ? "35" : "36"), panel.labGet.text);
    }

    [Fact]
    public void AfterTheMatchAgainPlaysTeamOnceMoreAndReturnGoesToTheHub()
    {
        var cb = Team();
        SetScores(100, 0);
        Runtime.Run(2.5f);
        var panel = GameObject.Find("GameEndUI/gameEndDataPanel").GetComponent<TeamGameEndDataPanel>();
        // The Again button is hidden on this panel, so its handler is called directly.
        Assert.False(panel.btnAgain.gameObject.activeSelf);
        panel.ButtonAgainClick();
        Runtime.Run(3);
        // After replaying, the old controller has been destroyed and the mode is still Team.
        Assert.True(cb == null);
        Assert.Equal(ModeCategory.Team, GlobalManager.modeCategory);
        SetScores(0, 100);
        Runtime.Run(2.5f);
        GameObject.Find("GameEndUI/gameEndDataPanel").GetComponent<TeamGameEndDataPanel>().ButtonReturnClick();
        Runtime.Run(1);
        Assert.NotNull(GameObject.Find("UI").GetComponent<MainUIController>());
        // No exception may be logged across the whole sequence of two matches and the return to
        // the hub.
        Assert.Empty(Runtime.exceptions);
    }
}
