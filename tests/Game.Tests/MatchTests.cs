/*
 * Tests matchmaking and custom rooms against the server run by Serving. Live drives player
 * processes whose output is awaited with Until and read with Show. Queued players meet in a room,
 * a cancelled queue places no one, an unreachable server falls back to an offline match, and
 * custom rooms are created, joined, handed on when the owner leaves, and refused with explained
 * messages.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

// Issue 7: matchmaking, the Loading screen and custom rooms against the game server stand-in.
public class MatchTests
{
    const string Create = "call UI CustomButtonClick\ncall UI/customSelectPanel CreateClick";
    /// <summary>
    /// Slot paths in the red and blue camps; a suffix such as [1] picks the second slot.
    /// </summary>
    const string Red = "customRoomPanel/redContent/CustomRoomUserPanel(Clone)", Blue = "customRoomPanel/blueContent/CustomRoomUserPanel(Clone)";

    static string Join(string room)
    {
        return "call UI CustomButtonClick\ncall UI ShowJoinCustomRoomPanel\ntype UI/joinRoomPanel/inputRoomID " + room + "\ncall UI/joinRoomPanel JoinClick";
    }

    [Fact]
    public void TwoQueuedPlayersMeetInATeamRoomAndStart()
    {
        using (var server = new Serving())
        using (var runA = PlayerRun.Returning())
        using (var runB = PlayerRun.Returning())
        using (var a = new Live(runA, server.Host))
        using (var b = new Live(runB, server.Host))
        {
            a.Do("call UI startTeam");
            // B queues only after A's timer shows one second, so A is already waiting.
            a.Until("matchingPanel/timeCountText: \"00:01\"");
            b.Do("call UI startTeam");
            foreach (var p in new[] { a, b })
            {
                var t = p.Until("-- scene Team");
                Assert.Contains("Joined room!\nerrocr code:0", t);
                Assert.Contains("msg game start", t);
            }
        }
    }

    [Fact]
    public void CancelLeavesTheQueueAndALonePlayerIsMatchedAfterAWhile()
    {
        using (var server = new Serving())
        using (var run = PlayerRun.Returning())
        using (var p = new Live(run, server.Host))
        {
            p.Do("call UI StartMelee");
            p.Until("Join  Melee Queue!");
            p.Do("call UI CancelButtonClick");
            p.Until("-- scene Main");
            // Six seconds pass with the queue cancelled and no join may appear, while a lone
            // Royale queue is matched at three seconds.
            Thread.Sleep(6000);
            p.Do("wait 1");
            p.Show();
            Assert.DoesNotContain("Joined room!", p.Text);
            p.Do("call UI startRoyale");
            Assert.Contains("matchingPanel/timeCountText: \"00:03\"", p.Until("-- scene Royale"));
        }
    }

    [Theory]
    [InlineData("StartMelee", "", "Melee")]
    [InlineData("startTeam", "--offline", "Team")]
    [InlineData("startRoyale", "", "Royale")]
    public void WithoutTheServerTheMatchIsPlayedOffline(string start, string option, string scene)
    {
        using (var run = PlayerRun.Returning())
        {
            // No server answers at the given address, so matching has to give up.
            var t = run.Run(PlayerRun.ToHub + "call UI " + start + "\nwait 14\nwait 3\nquit", option + " --server 127.77.250.250");
            int loaded = t.IndexOf("-- scene " + scene, StringComparison.Ordinal);
            Assert.True(loaded > 0, t);
            // Without --offline the scene loads only after the 14-second wait has ended; with
            // --offline it loads before.
            Assert.Equal(option == "", loaded > t.IndexOf("> wait 3", StringComparison.Ordinal));
        }
    }

    [Fact]
    public void CustomRoomTakesTwoPlayersThroughCampsAndModeIntoBattle()
    {
        using (var server = new Serving())
        using (var runA = PlayerRun.Returning())
        using (var runB = PlayerRun.Returning())
        using (var a = new Live(runA, server.Host))
        using (var b = new Live(runB, server.Host, "type UI/inputField Bea"))
        {
            a.Do(Create);
            // The first room the server creates gets ID 1001.
            a.Until("customRoomPanel/txtRoomID: \"1001\"");
            var t = a.Show();
            Assert.Contains(Red + "/txtNickName: \"Ace\"", t);
            Assert.Contains("customRoomPanel/btnStart: button", t);
            b.Do(Join("1001"));
            b.Until(Blue + "/txtNickName: \"Bea\"");
            a.Until(Blue + "/txtNickName: \"Bea\"");
            t = b.Show();
            Assert.Contains(Red + "/txtNickName: \"Ace\"", t);
            // Only the room's owner sees the start button.
            Assert.DoesNotContain("btnStart", t);
            b.Do("call UI/customRoomPanel RedPanelClick");
            // Moving to red puts Bea in the second red slot on both screens.
            a.Until(Red + "[1]/txtNickName: \"Bea\"");
            Assert.Contains(Red + "[1]/txtNickName: \"Bea\"", b.Show());
            a.Do("toggle UI/customRoomPanel/toggleTeam on");
            b.Until("customRoomPanel/toggleTeam: on");
            a.Do("call UI/customRoomPanel StartBattle");
            // Bea's phone stalls on Loading until Ace's Team has set the room's kill count.
            b.Until("-- scene Loading");
            // Stall holds Bea on Loading while Ace reaches Team; released 1.5 seconds later, she
            // must still reach Team.
            b.Stall(true);
            Assert.Contains("-- scene Loading", a.Until("-- scene Team"));
            Thread.Sleep(1500);
            b.Stall(false);
            b.Until("-- scene Team");
        }
    }

    [Fact]
    public void LeavingPassesTheRoomOnAndFailedJoinsAreExplained()
    {
        using (var server = new Serving())
        using (var runA = PlayerRun.Returning())
        using (var runB = PlayerRun.Returning())
        {
            // B's device ID is fixed as bea, so the server client later made under that ID counts
            // as B.
            File.WriteAllText(Path.Combine(runB.Data, "device-id.txt"), "bea");
            using (var a = new Live(runA, server.Host))
            using (var b = new Live(runB, server.Host, "type UI/inputField Bea"))
            {
                a.Do(Create);
                a.Until("customRoomPanel/txtRoomID: \"1001\"");
                b.Do(Join("1001"));
                b.Until(Red + "/txtNickName: \"Ace\"");
                a.Do("call UI/customRoomPanel CloseButtonClick");
                // When Ace leaves, Bea becomes owner and gets the start button.
                b.Until("customRoomPanel/btnStart: button");
                Assert.DoesNotContain("\"Ace\"", b.Show());
                b.Do("call UI/customRoomPanel CloseButtonClick");
                server.Client("host");
                for (int i = 1; i < 6; i++)
                {
                    // A host and five guests make room 1002 full.
                    server.Client("guest" + i, 1002);
                }
                Action<string, string> refused = (room, text) =>
                {
                    b.Do(Join(room));
                    b.Until("txtContent: \"" + text + "\"");
                    b.Do("call \"UI/Prefabs/ConfirmWindow(Clone)\" OKClick");
                    Assert.DoesNotContain("customRoomPanel", b.Show());
                };
                refused("9999", "The room does not exist.");
                refused("1002", "The room is full.");
                // A server client with B's device ID puts B in a room, so the next join is
                // refused.
                server.Client("bea");
                refused("1003", "You are already in a room.");
            }
        }
    }
}
