/*
 * Tests the offline Melee match flow. Shows scripts the player from a returning save straight into
 * Melee, while Melee loads the scene in-process with the enemies' components disabled and the
 * magnet range at zero. Tests set scores, positions and damage directly and step time with
 * Runtime.Run to check the HUD, death and respawn, the place and reward tables, and the match end.
 * The last test points the server host at a local TcpListener to read the leaderboard upload as
 * raw HTTP, restoring the host in finally.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using BelvoTix;
using RangerNet;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static InProcess;

// Issue 9: the flow of an offline Melee match around the battle: HUD, respawn, emotes, leaving early and
// the results, through the player and in-process on the Melee scene of the player's table.
public class MatchFlowTests
{
    static string[] Shows(string script)
    {
        using (var run = PlayerRun.Returning())
        {
            return run.Shows(PlayerRun.ToMelee + script, "--offline");
        }
    }

    // The scene a second after it starts, its AI tanks standing still.
    static MeleeController Melee(Action<UserData> change = null)
    {
        InProcess.Load("Melee", ModeCategory.Melee, change);
        var cb = GameObject.Find("Controller").GetComponent<MeleeController>();
        cb.enemys.ForEach(e => e.enabled = false);
        cb.character.GetComponent<Tank>().MagneticRange = 0;
        return cb;
    }

    [Fact]
    public void HudCountsDownListsTheTopSixAndPointsTheBeaconAtTheLeader()
    {
        var cb = Melee();
        var tank = cb.character.GetComponent<Tank>();
        var leader = cb.enemys[2];
        leader.TotalScore = 300;
        // The highest score, placed 60 units aside, should head the list and be the beacon's
        // target.
        leader.transform.position = tank.transform.position + new Vector3(60, 0, 0);
        Runtime.Run(4);
        // After 1.1 seconds from Load and 4 here, the clock reads 3:15.
        Assert.Equal("3:15", Text("UI/txtLastTime"));
        Assert.Equal("", Text("UI/txtPing"));
        var rows = GameObject.Find("UI/topPanel").GetComponentsInChildren<BattleTopItem>();
        Assert.Equal(new[] { "1", "2", "3", "4", "5", "6" }, rows.Select(r => r.txtSort.text));
        Assert.Equal(leader.NickName, rows[0].txtName.text);
        // The player's own row is the one with both name and score in green.
        Assert.Equal("Ace", rows.Single(r => r.txtName.color.Equals(Color.green) && r.txtScore.color.Equals(Color.green)).txtName.text);
        var beacon = GameObject.Find("UI/carrowLock").GetComponent<Beacon>();
        Assert.Equal(leader.transform, beacon.target);
        Assert.Equal(tank.transform, beacon.player);
        Assert.Equal(Vector3.one, beacon.transform.localScale);
        // Kill and death counters update at once, with no time stepped.
        cb.enemys[0].TakeDamage(cb.enemys[0].Life, tank);
        tank.TakeDamage(tank.Life, cb.enemys[1]);
        Assert.Equal("1", Text("UI/killCountText"));
        Assert.Equal("1", Text("UI/deadCountText"));
    }

    [Fact]
    public void DeadTankHidesDropsFourCubesAndTheResetPanelBringsItBack()
    {
        var cb = Melee();
        var tank = cb.character.GetComponent<Tank>();
        var at = tank.transform.position;
        int cubes = cb.experienceCubes.Count;
        tank.TakeDamage(tank.Life, cb.enemys[0]);
        Assert.False(tank.gameObject.activeSelf);
        Assert.Equal(cubes + 4, cb.experienceCubes.Count);
        // The reset panel appears between 2.9 and 3.1 seconds after the death.
        Runtime.Run(2.9f);
        Assert.Null(GameObject.Find("UI/resetPanel"));
        Runtime.Run(0.2f);
        var panel = GameObject.Find("UI/resetPanel").GetComponent<ResetPanel>();
        Assert.Equal("Your tank was destroyed.", panel.txtInfo.text);
        Assert.Equal("Respawn", panel.btnResurrection.GetComponentInChildren<Text>().text);
        panel.ResetButtonClick();
        Assert.False(panel.gameObject.activeSelf);
        Assert.True(tank.gameObject.activeSelf);
        // Respawn restores full life and moves the tank from where it died.
        Assert.Equal(tank.LifeBase, tank.Life);
        Assert.NotEqual(at, tank.transform.position);
    }

    [Fact]
    public void ChosenExpressionShowsOverTheTankForFiveSeconds()
    {
        var shows = Shows("call UI ShowExpressionPanel\nshow\ncall \"UI/expressionPanel/content/ExpressionItem(Clone)[2]\" ExpressionButtonClick\nshow\nwait 5.1\nshow");
        // Eight emotes are listed; choosing the item at [2] closes the list and puts its sprite in
        // the tank's own canvas for about five seconds.
        Assert.Equal(8, shows[1].Split('\n').Count(l => l.StartsWith("  expressionPanel/content/ExpressionItem(Clone)")));
        Assert.DoesNotContain("ExpressionItem", shows[2]);
        Assert.Matches("Tanks/Tank1\\(Clone\\)/uiCanvas\n(  .*\n)*  expressionPanel/Image: \\[Default Sprite Asset_5\\]", shows[2]);
        Assert.DoesNotContain("Default Sprite Asset", shows[3]);
    }

    [Fact]
    public void SettingsReturnCancelAndPauseLeaveForTheHub()
    {
        var shows = Shows("key Escape\nwait 0.1\nshow\ncall UI/setPanel Return\nwait 2\nshow");
        Assert.Contains("setPanel/txtTips: \"Leaving now gives no rewards.\"", shows[1]);
        Assert.Contains("labRank: \"Private\"", shows[2]);
        Assert.Contains("labRank: \"Private\"", Shows("call UI CancelButtonClick\nwait 2\nshow")[1]);
        // In-process, Return also drops the network room, and so does pausing the app.
        Melee().muc.setPanel.GetComponent<SetPanel>().Return();
        Assert.Null(RangerNetwork.room);
        Melee();
        Runtime.Pause(true);
        Assert.Null(RangerNetwork.room);
        Runtime.Pause(false);
        Runtime.Run(2);
        Assert.NotNull(GameObject.Find("UI").GetComponent<MainUIController>());
    }

    [Fact]
    public void TiesShareTheirPlaceAndPlacesSetGoldAndStars()
    {
        var cb = Melee();
        // Ties share a place and the next score skips past them: 50, 30, 30, 10, 10, 0 become 1,
        // 2, 2, 4, 4, 6.
        var sorted = cb.AddPlayerListSort(new[] { 50, 30, 30, 10, 10, 0 }.Select(s => new TopItem { Score = s }).ToList());
        Assert.Equal(new[] { 1, 2, 2, 4, 4, 6 }, sorted.Select(t => t.Sort));
        // Gold by place is 50, 30 and 15, then 5; star change is +1 for the top two, 0 for third
        // and fourth, -1 for the last two.
        Assert.Equal(new[] { 50, 30, 15, 5, 5, 5 }, Enumerable.Range(1, 6).Select(cb.GetSortGold));
        Assert.Equal(new[] { 1, 1, 0, 0, -1, -1 }, Enumerable.Range(1, 6).Select(cb.GetSortRank));
    }

    // The leaderboard upload (an HTTP post to the server's web API) as it reaches a listener on the server's port.
    static string Upload(TcpListener listener)
    {
        var accept = listener.AcceptTcpClientAsync();
        Assert.True(accept.Wait(5000));
        using (var client = accept.Result)
        {
            var stream = client.GetStream();
            // Reads until the Sign field arrives; a read waiting over three seconds throws rather
            // than hanging.
            stream.ReadTimeout = 3000;
            var buffer = new byte[4096];
            var text = "";
            while (!text.Contains("&Sign="))
            {
                text += Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
            }
            return text;
        }
    }

    [Fact]
    public void AtTwoHundredSecondsTheRankedRewardsAreSavedShownAndUploaded()
    {
        var host = GlobalManager.serverHost;
        var listener = new TcpListener(IPAddress.Parse("127.0.9.9"), 9003);
        // ReuseAddress lets the port be bound again when the test repeats soon after.
        listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        listener.Start();
        try
        {
            GlobalManager.serverHost = "127.0.9.9";
            var cb = Melee(ud =>
            {
                ud.Rank = 7;
                ud.Experience = 5;
                ud.DeviceID = "ace";
            });
            Runtime.Run(197);
            var tank = cb.character.GetComponent<Tank>();
            tank.TotalScore = 500;
            tank.KillCount = 3;
            // The player ties enemy 0 at 500 for first, enemy 1 is third with 200, the rest 0.
            cb.enemys.ForEach(e => e.TotalScore = 0);
            cb.enemys[0].TotalScore = 500;
            cb.enemys[1].TotalScore = 200;
            Assert.Equal(0, GlobalManager.getUserData().TotalPlayCount);
            Runtime.Run(1.5f);
            var save = GlobalManager.getUserData();
            // After the end, rank 7 rises to 8 for first place, the tie counts as a win and an
            // MVP, and the 3 kills are saved.
            Assert.Equal(new[] { 150, 8, 1, 1, 1, 3, 2, 5, 1 }, new[] { save.Gold, save.Rank, save.TotalPlayCount, save.TotalSuccessCount,
                save.TotalMVPCount, save.TotalKillCount, save.Level, save.Experience, save.AdsShowCount });
            var upload = Upload(listener);
            Assert.Contains("POST /api/user/Update", upload);
            // The uploaded Score is the new rank, 8.
            Assert.Contains("DeviceID=ace&Level=1&Score=8&", upload);
            var capture = tank.GetComponent<TankCapture>().capture;
            Assert.Equal(new[] { 1280, 720 }, new[] { capture.width, capture.height });
            Assert.Single(capture.GetPixels().Distinct());
            Assert.Null(GameObject.Find("GameEndUI"));
            Runtime.Run(2);
            Assert.Null(GameObject.Find("UI"));
            Assert.Null(RangerNetwork.room);
            Assert.Equal("Game Over", Text("GameEndUI/gameEndPanel/txtTitle"));
            Assert.Equal("50", Text("GameEndUI/gameEndPanel/txtGoldCount"));
            Assert.Equal("Corporal", Text("GameEndUI/gameEndRankPanel/labRank"));
            Assert.Equal("star-2", GameObject.Find("GameEndUI/gameEndRankPanel/iconRankStar").GetComponent<Image>().sprite.name);
            var rows = GameObject.Find("GameEndUI/gameEndDataPanel/scoreBoard/content").GetComponentsInChildren<TeamGameEndDataPanelItem>();
            // Both 500s share first and get MVP, 200 is third, and the three zeros share fourth.
            Assert.Equal(new[] { "1", "1", "3", "4", "4", "4" }, rows.Select(r => r.transform.Find("txtSort").GetComponent<Text>().text));
            Assert.Equal(new[] { "500", "500", "200", "0", "0", "0" }, rows.Select(r => r.txtScore.text));
            Assert.Equal(new[] { true, true, false, false, false, false }, rows.Select(r => r.labMVP.gameObject.activeSelf));
            Assert.Equal("Ace", rows.Single(r => r.currentImage.gameObject.activeSelf).txtName.text);
            Assert.Equal("3", rows.Single(r => r.txtName.text == "Ace").txtKill.text);

            // Fading back to Main shows the new gold, level and rank in the header.
            GameObject.Find("GameEndUI/sceneFader").GetComponent<SceneFader>().FadeTo("Main");
            Runtime.Run(1.5f);
            Assert.Equal(new[] { "150", "Lv2", "Corporal" }, new[] { Text("UI/txtGold"), Text("UI/txtLevel"), Text("UI/labRank") });
            Assert.Equal(100, ((RectTransform)GameObject.Find("UI/progressImage").transform).sizeDelta.x);
            // No engine exception was logged during the whole test.
            Assert.Empty(Runtime.exceptions);
        }
        finally
        {
            listener.Stop();
            GlobalManager.serverHost = host;
        }
    }
}
