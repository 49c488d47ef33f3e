/*
 * These tests exercise the leaderboard, invitation and upload features of the game against a local
 * web server. Serving starts that server; ApiManager seeds users and invitations on it directly. A
 * PlayerRun save, optionally edited by a callback, is then played through Live with text commands
 * ("call", "click", "type"). Until waits for a screen line and returns the screen text for the
 * assertions. One test instead loads the Main scene in-process and pumps frames with
 * Runtime.Frame. The last test drives GlobalManager on a fresh data folder and reads back what was
 * uploaded.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using BelvoTix;
using GemTD_API.Communication.Response;
using LitJson;
using UnityEngine;
using Xunit;

// Issue 6: the leaderboard, invitations and uploads against the web API stand-in.
public class ApiTests
{
    /// <summary>
    /// Host for the player in ServerDownShowsTheNetworkTips, where no Serving is started, so each
    /// of its requests is expected to fail.
    /// </summary>
    const string Dead = "127.77.250.250";

    [Fact]
    public void LeaderboardRegistersThePlayerAndShowsItsRowInEachList()
    {
        using (var server = new Serving())
        using (var run = PlayerRun.Returning(s => { s.Rank = 12; s.Wave = 3; s.ChickenCount = 4; }))
        {
            // Seeds a second user before the player starts, so each list holds two rows: Zed's and
            // the player's.
            Assert.True(ApiManager.Create("zed", "Zed", "Japan", 1, 30, 2, 9));
            // The extra command types the player's name into UI/inputField. The same name later
            // turns up as the second row's txtName and as the saved Name.
            using (var p = new Live(run, server.Host, "type UI/inputField Bob & Co"))
            {
                p.Do("call UI ShowRankPanel");
                // In the default list the player ranks 2. The unindexed row is Zed's (Japan flag,
                // "Major") and row [1] is the player's. Only the player's row has a 600x60 bgImage
                // highlight.
                var t = p.Until("rankPanel/txtYouRank: \"2\"");
                var rows = "rankPanel/rankContentPanel/RankPanelItem(Clone)";
                foreach (var line in new[] { "/txtName: \"Zed\"", "/headImage: [Japan]", "/txtLevel: \"Major\"", "[1]/txtRank: \"2\"", "[1]/txtName: \"Bob & Co\"", "[1]/headImage: [Olimpic-Movement]", "[1]/txtLevel: \"Sergeant\"", "[1]/bgImage: size 600x60" })
                {
                    Assert.Contains(rows + line, t);
                }
                Assert.DoesNotContain(rows + "/bgImage", t);
                // In the wave list the player's row [1] shows its Wave of 3, and the heading label
                // becomes "Wave".
                p.Do("click UI/rankPanel/waveButton");
                p.Until(rows + "[1]/txtLevel: \"3\"");
                Assert.Contains("labData: \"Wave\"", p.Show());
                // In the chicken list the player's ChickenCount of 4 puts it first, and Zed moves
                // to row [1].
                p.Do("click UI/rankPanel/chickenButton");
                p.Until(rows + "/txtLevel: \"4\"");
                Assert.Contains(rows + "[1]/txtName: \"Zed\"", p.Show());
                // Without the server the list goes and the network tip shows.
                server.Dispose();
                p.Do("click UI/rankPanel/waveButton");
                p.Until("\"Network error, please try again later.\"");
                Assert.DoesNotContain(rows, p.Show());
                p.Do("call UI/rankPanel Close");
                Assert.DoesNotContain("rankPanel", p.Show());
            }
            // Read after Live is disposed, so this checks what the player saved: the device id
            // from device-id.txt, plus the typed name and the image shown in its row.
            var save = run.Save;
            Assert.Equal(File.ReadAllText(Path.Combine(run.Data, "device-id.txt")), save.DeviceID);
            Assert.Equal("Bob & Co", save.Name);
            Assert.Equal("Olimpic-Movement", save.ImageName);
        }
    }

    // Two rank buttons pressed one after the other: the first list, answering last, is not shown
    // under the second's heading. In-process on the hub of the player's table.
    [Fact]
    public void ALateListOfAnotherRankTypeIsDropped()
    {
        using (new Serving())
        {
            Assert.True(ApiManager.Create("zed", "Zed", "", 1, 0, 2, 9));
            Assert.True(ApiManager.Create("amy", "Amy", "", 1, 0, 5, 1));
            InProcess.Load("Main", ModeCategory.None);
            var panel = GameObject.Find("UI").GetComponent<MainUIController>().rankPanel.GetComponent<RankPanel>();
            panel.gameObject.SetActive(true);
            // The chicken request is answered asynchronously. The loop waits up to 50 x 100 ms = 5
            // s, pumping a frame each time, until rows appear.
            panel.showChickenRank();
            Func<string[]> names = () => panel.rankContentPanel.GetComponentsInChildren<RankPanelItem>().Select(r => r.txtName.text).ToArray();
            for (int i = 0; i < 50 && names().Length == 0; i++)
            {
                Thread.Sleep(100);
                Runtime.Frame();
            }
            Assert.Equal(new[] { "Amy", "Zed" }, names());
            // Asks for another rank type. After 0.1 s of frames the chicken rows must still be Amy
            // then Zed.
            panel.getData(3);
            Runtime.Run(0.1f);
            Assert.Equal(new[] { "Amy", "Zed" }, names());
        }
    }

    [Fact]
    public void InvitationCodeGivesGoldOnceAndRefusesWrongCodes()
    {
        using (var server = new Serving())
        using (var run = PlayerRun.Returning(s => s.InvitationID = 4242))
        {
            int friend = ApiManager.CreateInvitation("friend").InvitationID, popular = ApiManager.CreateInvitation("popular").InvitationID;
            // Ten successful uses of the popular code exhaust it, so the player's eleventh attempt
            // gets the limit-of-uses tip.
            for (int i = 0; i < 10; i++)
            {
                Assert.True(ApiManager.ValidationInvitation(popular).Result);
            }
            using (var p = new Live(run, server.Host))
            {
                const string input = "type UI/verInvitePanel/inputInviteID ", verify = "\ncall UI/verInvitePanel VerificationClick\n";
                // One batch tries an empty code, "abc", and 4242, the player's own code set by the
                // Returning callback. Removing the own-code tip line and then finding no other
                // Tips(Clone) shows that the empty and "abc" attempts raised no tip.
                p.Do("call UI ShowVerInvitePanel\n" + input + verify + input + "abc" + verify + input + "4242" + verify);
                Assert.DoesNotContain("Tips(Clone)", p.Until("\"You cannot use your own invitation code.\"").Replace("Tips(Clone)/Text: \"You cannot", ""));
                p.Do(input + "99" + verify);
                p.Until("\"This invitation code does not exist.\"");
                p.Do(input + popular + verify);
                p.Until("\"This invitation code has reached its limit of uses.\"");
                p.Do(input + friend + verify);
                // The friend code adds 200 gold. 300 in txtGold and in the save means the run
                // started with 100, and the btnVer button is gone afterwards.
                p.Until("\"You got 200 gold!\"");
                var screen = p.Show();
                Assert.Contains("txtGold: \"300\"", screen);
                Assert.DoesNotContain("\n  btnVer", screen);
                // Re-submitting after success is refused, and the gold stays at 300.
                p.Do(verify);
                p.Until("\"You have already entered an invitation code.\"");
            }
            Assert.Equal(1, run.Save.IsInvitationVerification);
            Assert.Equal(300, run.Save.Gold);
        }
    }

    [Fact]
    public void InvitePanelShowsTheOwnCodeAndClaimsItsCoins()
    {
        using (var server = new Serving())
        using (var run = PlayerRun.Returning())
        using (var p = new Live(run, server.Host))
        {
            p.Do("call UI ShowInvitePanel");
            p.Until("invitePanel/txtUnclaimedCoinCount: \"0\"");
            int code = run.Save.InvitationID;
            // CreateInvitation for the player's existing device id returns the code the panel
            // shows, so no second code is made.
            Assert.Equal(code, ApiManager.CreateInvitation(File.ReadAllText(Path.Combine(run.Data, "device-id.txt"))).InvitationID);
            ApiManager.ValidationInvitation(code);
            ApiManager.ValidationInvitation(code);
            p.Do("call UI ShowInvitePanel");
            // Two uses of the own code show a count of 2 and 200 unclaimed coins, i.e. 100 per
            // use.
            var t = p.Until("invitePanel/txtUnclaimedCoinCount: \"200\"");
            Assert.Contains("invitePanel/txtInvitationID: \"" + code + "\"", t);
            Assert.Contains("invitePanel/txtInvitationCount: \"2\"", t);
            // Claiming moves the 200 coins to txtCoinCount and to the player's gold (100 + 200 =
            // 300), and resets the unclaimed count to 0.
            p.Do("call UI/invitePanel ReceiveClick");
            p.Until("\"You got 200 gold!\"");
            t = p.Show();
            Assert.Contains("txtGold: \"300\"", t);
            Assert.Contains("invitePanel/txtCoinCount: \"200\"", t);
            Assert.Contains("invitePanel/txtUnclaimedCoinCount: \"0\"", t);
        }
    }

    [Fact]
    public void ServerDownShowsTheNetworkTips()
    {
        using (var run = PlayerRun.Returning())
        using (var p = new Live(run, Dead))
        {
            // With no reachable server, verification shows its own failure tip, while the rank and
            // invite panels both show the network tip.
            p.Do("call UI ShowVerInvitePanel\ntype UI/verInvitePanel/inputInviteID 5\ncall UI/verInvitePanel VerificationClick");
            p.Until("\"Verification failed, please try again.\"");
            p.Do("call UI/verInvitePanel Close\ncall UI ShowRankPanel");
            p.Until("\"Network error, please try again later.\"");
            p.Do("call UI ShowInvitePanel");
            p.Until("\"Network error, please try again later.\"");
        }
    }

    [Fact]
    public void MatchFiguresAreUploadedAndTheVersionAndSignAreChecked()
    {
        // A unique temporary persistent-data folder, deleted after the server is disposed.
        var data = Path.Combine(Path.GetTempPath(), "api-" + Guid.NewGuid().ToString("N"));
        using (var server = new Serving())
        {
            // The runtime is reset and userData cleared before initUserData, so the user data is
            // built fresh in the new folder.
            Runtime.Reset();
            Runtime.persistentDataPath = data;
            GlobalManager.userData = null;
            GameData.initUserData();
            Assert.True(ApiManager.Create("ace", "Ace", "", 1, 0, 0, 0));
            var ud = GlobalManager.getUserData();
            ud.DeviceID = "ace";
            ud.Rank = 5;
            ud.Wave = 4;
            // The upload triggered by AddChickenCount is asynchronous. The loop polls the server
            // list up to 50 x 100 ms until ChickenTimes leaves 0.
            GlobalManager.AddChickenCount(1);
            for (int i = 0; i < 50 && ApiManager.List(4)[0].ChickenTimes == 0; i++)
            {
                Thread.Sleep(100);
            }
            var user = ApiManager.List(4).Single();
            // The uploaded Score carries Rank 5, Damage carries Wave 4, and ChickenTimes carries
            // the one chicken added.
            Assert.Equal(new[] { 5, 4, 1 }, new[] { user.Score, user.Damage, user.ChickenTimes });
            Assert.Equal(1, ApiManager.Rank("ace", 4));
            Assert.Equal(GlobalManager.gameVersion, ApiManager.GetGameVersion(GlobalManager.releasePlatform).GameVersion);
            // A raw GET on port 9003 with Sign=0, bypassing ApiManager. The server must refuse it
            // with ErrorCode "02" and Result false.
            var refused = JsonMapper.ToObject<ResponseBase>(HttpUtils.HttpGet("http://" + server.Host + ":9003/api/user/List", "RankType=1&Sign=0"));
            Assert.Equal("02", refused.ErrorCode);
            Assert.False(refused.Result);
        }
        GlobalManager.userData = null;
        Directory.Delete(data, true);
    }
}
