/*
 * Plays two live player processes against one in-process server and checks, through each side's
 * "world" printout and screen, that matches started from the hub agree on both phones. Play builds
 * the shared setup and then hands both Live players and their runs to a test body. World polls a
 * printout until a predicate holds, and Tank, N and Count pick values out of it by regex. Drive
 * and Fire steer Ace's tank with joystick and fire-button commands that Axis works out from map
 * gaps. Every wait is bounded, and once time runs out an assertion fails showing the last
 * printout.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// Issue 13: online battles between two live players on the server stand-in. Ace (device ace) queues first
// and is the master; Bea (device bea) paints her tank in colour 3; both play Tank4. The player's "world"
// command prints what each side holds: the room and the networked objects with their owners.
public class OnlineTests
{
    /// <summary>
    /// Both saves make hero 3 (Tank4) the only battle tank and unlock it; Bea's also gets colour 3.
    /// Ace waits for "Queue!" before Bea starts. With stall, Ace's process is frozen until Bea's
    /// own printout holds her tank, then it is resumed; otherwise Bea's scene load is awaited.
    /// Either way the body runs only once Ace's scene has loaded, with up to 30 s allowed for each
    /// load.
    /// </summary>
    static void Play(string start, string scene, Action<Live, Live, PlayerRun, PlayerRun> test, bool stall = false)
    {
        Action<UserData> tank4 = s =>
        {
            s.Heros[0].IsBattle = false;
            s.Heros[3].IsBattle = s.Heros[3].IsUnLocked = true;
        };
        using (var server = new Serving())
        using (var runA = PlayerRun.Returning(tank4))
        using (var runB = PlayerRun.Returning(s =>
        {
            tank4(s);
            s.Heros[3].CurrentColorID = 3;
        }))
        {
            File.WriteAllText(Path.Combine(runA.Data, "device-id.txt"), "ace");
            File.WriteAllText(Path.Combine(runB.Data, "device-id.txt"), "bea");
            using (var a = new Live(runA, server.Host))
            using (var b = new Live(runB, server.Host, "type UI/inputField Bea"))
            {
                a.Do("call UI " + start);
                a.Until("Queue!");
                if (stall)
                {
                    // Ace's phone stalls as the match starts: Bea's tank is spawned before Ace enters.
                    a.Stall(true);
                    b.Do("call UI " + start);
                    World(b, w => Tank(w, "bea").Success);
                    a.Stall(false);
                }
                else
                {
                    b.Do("call UI " + start);
                    b.Until("-- scene " + scene, 30);
                }
                a.Until("-- scene " + scene, 30);
                test(a, b, runA, runB);
            }
        }
    }

    /// <summary>
    /// Polls the "world" printout every 200 ms and returns the first one the predicate accepts.
    /// Each Show can itself wait up to 15 s, so the deadline is checked only after a printout has
    /// been rejected.
    /// </summary>
    static string World(Live p, Func<string, bool> ok, int seconds = 15)
    {
        for (var end = DateTime.Now.AddSeconds(seconds); ; Thread.Sleep(200))
        {
            var w = p.Show("world");
            if (ok(w))
            {
                return w;
            }
            Assert.True(DateTime.Now < end, "not yet:\n" + w);
        }
    }

    // The owner's tank: position 1-3, turn 4, life 5, kills 6, deaths 7, score 8, camp 9, colour 10, hidden 11.
    static Match Tank(string world, string owner)
    {
        // Only the first Tank4 line for the owner matches. When the tank has no hidden mark, group
        // 11 is not Success, which Drive and the tests read as the tank being alive. Life allows a
        // minus sign.
        return Regex.Match(world, @"\nTanks/Tank4\(Clone\) " + owner + @"/\d+ Player \((\S+), (\S+), (\S+)\) turn (\d+) life (-?\d+) kills (\d+) deaths (\d+) score (\d+) (\w+) (RGBA\([^)]*\))( hidden)?");
    }

    static double N(Match m, int group)
    {
        // Invariant culture makes "1.5" parse as one and a half whatever the machine's locale is.
        return double.Parse(m.Groups[group].Value, CultureInfo.InvariantCulture);
    }

    static int Count(string world, string pattern)
    {
        // The leading newline ties the pattern to the start of a printout line, so a name that
        // appears inside another line's text is not counted.
        return Regex.Matches(world, "\n" + pattern).Count;
    }

    // Joystick axes for a heading on the map: the tank turns to atan2(h, v) + 60 degrees.
    static string Axis(double dx, double dz, double length)
    {
        // Subtracting 60 degrees undoes the turn the tank adds. For a heading straight along +z
        // (dx 0, dz 1) at length 1, phi is -60 degrees, which gives "-0.866 0.5"; atan2(-0.866,
        // 0.5) + 60 degrees is 0, the wanted heading.
        double phi = Math.Atan2(dx, dz) - Math.PI / 3;
        return string.Format(CultureInfo.InvariantCulture, "{0:0.###} {1:0.###}", length * Math.Sin(phi), length * Math.Cos(phi));
    }

    // Drives the player's own tank until the target (from the world) lies near to far away; gives the gap, or null once the tank is destroyed or the match is over.
    static double[] Drive(Live p, string owner, Func<string, double[]> target, double near, double far)
    {
        // Each step reads the printout afresh, so the gap is measured from where both tanks are
        // now. At most 20 corrections are allowed before the test fails.
        for (int i = 0; ; i++)
        {
            var w = p.Show("world");
            var me = Tank(w, owner);
            // A hidden own tank, or a printout without a room line, means there is nothing left to
            // drive.
            if (me.Groups[11].Success || !w.Contains("\nroom "))
            {
                return null;
            }
            var t = target(w);
            double dx = t[0] - N(me, 1), dz = t[1] - N(me, 3), d = Math.Sqrt(dx * dx + dz * dz);
            if (d >= near && d <= far)
            {
                return new[] { dx, dz };
            }
            Assert.True(i < 20, "stuck at " + d);
            // When too far, the stick pushes towards the target; when too near, it pushes away.
            // The push is always at full length 1.
            p.Do("axis " + (d > far ? Axis(dx, dz, 1) : Axis(-dx, -dz, 1)));
            // The push lasts 90 ms per unit of distance from the middle of the band, held between
            // 100 and 1500 ms. With near 10, far 20 and d 30 it is |30 - 15| * 90 = 1350 ms. The
            // stick is then released, so the next reading is taken at rest.
            Thread.Sleep((int)Math.Min(1500, Math.Max(100, Math.Abs(d - (near + far) / 2) * 90)));
            p.Do("axis 0 0");
        }
    }

    // Aims along the gap by dragging the fire button (Tank4 reaches 36) and lets go.
    static void Fire(Live p, double[] gap)
    {
        // The drag length grows with the gap less 5, scaled by 370/31, and points along the gap's
        // heading. For example, a gap of 15 gives 10 * 370 / 31, about 119.4.
        var drag = Axis(gap[0], gap[1], (Math.Sqrt(gap[0] * gap[0] + gap[1] * gap[1]) - 5) * 370 / 31);
        // A press at the panel's origin, a drag to the aim offset and a release at that same point
        // make one shot.
        p.Do("pointer down UI/FirePanel 0 0\npointer drag UI/FirePanel " + drag + "\npointer up UI/FirePanel " + drag);
    }

    // Names and view ids of the tanks and the master's lasting scene objects.
    static string[] Objects(string world)
    {
        // The list is sorted, so two printouts compare equal whenever they hold the same names and
        // view ids, whatever order each side prints them in.
        return Regex.Matches(world, @"\n((Tanks/\S+|Enemy-\d+|ResourcePoints/\S+|Crate\(Clone\)|RangerNetManager\(Clone\)|SafePlace\(Clone\)) \S+)").Cast<Match>()
            .Select(m => m.Groups[1].Value).OrderBy(s => s).ToArray();
    }

    [Theory]
    [InlineData("StartMelee", "Melee")]
    [InlineData("startTeam", "Team")]
    [InlineData("startRoyale", "Royale")]
    public void TanksAndTheMastersObjectsShowOnTheOtherScreenAndMove(string start, string scene)
    {
        // Only Melee runs with the stall, so in Melee Ace enters after Bea's tank already exists.
        Play(start, scene, (a, b, runA, runB) =>
        {
            if (scene == "Royale")
            {
                // Royale starts in the air, so both players parachute down before the tanks can be
                // found on the map.
                a.Do("call UI ParachuteClick");
                b.Do("call UI ParachuteClick");
            }
            else if (scene == "Team")
            {
                // Ace's crate comes after 20 s.
                a.Do("wait 21");
            }
            // In Team, Bea must see five of Ace's enemies and crates, one more than elsewhere,
            // after the 21 s wait. Royale skips the scene counts altogether.
            var wb = World(b, w => Tank(w, "ace").Success && Tank(w, "bea").Success && (scene == "Royale"
                || Count(w, @"(Enemy-\d+|Crate\(Clone\)) ace/\d+ Scene") == (scene == "Team" ? 5 : 4) && Count(w, @"ExperienceCube\(Clone\) ace/\d+ Scene") > 40));
            var wa = World(a, w => Tank(w, "bea").Success);
            // Bea's printout must name Ace as master of room 1001.
            Assert.Contains("room 1001 master ace", wb);
            if (scene == "Melee")
            {
                // Ace's phone took Bea's tank before it entered the match, and made it on entering.
                Assert.True(a.Text.IndexOf("Op Custom Instantiate Event!") < a.Text.IndexOf("-- scene Melee"));
            }
            if (scene == "Team")
            {
                // Team has three resource points owned by Ace, and each side sees the other's tank
                // in its own camp: Ace in Red, Bea in Blue.
                Assert.Equal(3, Count(wb, @"ResourcePoints/\w\(Clone\) ace/\d+ Scene"));
                Assert.Equal("Red", Tank(wb, "ace").Groups[9].Value);
                Assert.Equal("Blue", Tank(wa, "bea").Groups[9].Value);
            }
            else
            {
                Assert.Equal(1, Count(wb, @"RangerNetManager\(Clone\) ace/\d+ Scene"));
            }
            if (scene == "Royale")
            {
                Assert.True(Count(wb, @"Props/\w+\(Clone\) ace/\d+ Scene") > 10);
            }
            // Royale's AI drop in at any time.
            Func<string, string[]> lasting = w => Objects(w).Where(o => scene != "Royale" || !o.StartsWith("Enemy")).ToArray();
            // Bea's world is printed again rather than reusing the earlier printout, so objects
            // made in the meantime are compared as well.
            Assert.Equal(lasting(wa), lasting(b.Show("world")));

            // Ace drives for one second, then waits one more so both sides settle. Bea's copy must
            // then lie within 0.3 of Ace's on x and z and within 2 on turn, and show the same
            // score; Bea must also have received a ping.
            a.Do("axis 0.5 0.8");
            Thread.Sleep(1000);
            a.Do("axis 0 0");
            Thread.Sleep(1000);
            var there = Tank(a.Show("world"), "ace");
            var seen = Tank(b.Show("world"), "ace");
            Assert.InRange(N(seen, 1), N(there, 1) - 0.3, N(there, 1) + 0.3);
            Assert.InRange(N(seen, 3), N(there, 3) - 0.3, N(there, 3) + 0.3);
            Assert.InRange(N(seen, 4), N(there, 4) - 2, N(there, 4) + 2);
            Assert.Equal(there.Groups[8].Value, seen.Groups[8].Value);
            Assert.Contains("receive Ping!", b.Text);
            if (scene == "Royale")
            {
                // Ace's aircraft drops the AI and a minute later Ace draws the safe zone on both screens.
                a.Do("wait 76");
                // The safe zone may take up to 30 s to show on Bea's screen. By then Ace's
                // aircraft must have dropped five to eight enemies.
                wb = World(b, w => Count(w, @"SafePlace\(Clone\) ace/\d+ Scene") == 1, 30);
                Assert.InRange(Count(wb, @"Enemy-\d+ ace/\d+ Scene"), 5, 8);
            }
        }, scene == "Melee");
    }

    [Theory]
    [InlineData("StartMelee", "Melee")]
    [InlineData("startTeam", "Team")]
    public void ShotsDeathsRespawnsEmotesLevelsAndSkinsShowOnTheOtherScreen(string start, string scene)
    {
        Play(start, scene, (a, b, runA, runB) =>
        {
            var wa = World(a, w => Tank(w, "bea").Success);
            var wb = World(b, w => Tank(w, "ace").Success);
            bool team = scene == "Team";
            // In Team each tank shows its camp's colour, blue for Bea and red for Ace. In Melee
            // each shows its own paint, so Bea's differs from Ace's.
            Assert.Equal(team ? "RGBA(0.000, 0.000, 1.000, 1.000)" : "RGBA(0.122, 0.227, 0.576, 1.000)", Tank(wa, "bea").Groups[10].Value);
            Assert.Equal(team ? "RGBA(1.000, 0.000, 0.000, 1.000)" : "RGBA(0.420, 0.557, 0.137, 1.000)", Tank(wb, "ace").Groups[10].Value);
            Assert.Contains(team ? "ROOM_KILL_COUNT=0 TeamBlue=0 TeamRed=0" : "ROOM_KILL_COUNT=0", wb);
            // Bea picks the third expression, and Ace's screen must show its sprite.
            b.Do("call UI ShowExpressionPanel\ncall \"UI/expressionPanel/content/ExpressionItem(Clone)[2]\" ExpressionButtonClick");
            a.Until("expressionPanel/Image: [Default Sprite Asset_5]");
            if (team)
            {
                // From the blue corner towards the middle.
                b.Do("axis " + Axis(-1, -1, 1));
                Thread.Sleep(2500);
                b.Do("axis 0 0");
            }
            Func<string, double[]> bea = w => new[] { N(Tank(w, "bea"), 1), N(Tank(w, "bea"), 3) };
            // Ace closes to between 10 and 20 of Bea. spot records where Bea stands, so that Ace
            // can later drive to the cubes she drops.
            var gap = Drive(a, "ace", bea, 10, 20);
            var spot = bea(a.Show("world"));
            Fire(a, gap);
            // A bullet must reach Bea's printout within 2 s of the shot, and her life must then
            // fall to 80 or less.
            World(b, w => w.Contains("\nBullet(Clone)"), 2);
            World(b, w => N(Tank(w, "bea"), 5) <= 80);
            // Ace keeps firing along the same gap every 1.4 s, at most six more shots, until Bea's
            // tank is hidden on his own screen. Her death count there must then be 1.
            for (int i = 0; !Tank(a.Show("world"), "bea").Groups[11].Success; i++)
            {
                Assert.True(i < 6, "Bea survives");
                Thread.Sleep(1400);
                Fire(a, gap);
            }
            Assert.Equal("1", Tank(a.Show("world"), "bea").Groups[7].Value);
            // Ace's health bar stays Ace's own.
            Assert.DoesNotContain("HealthFill: fill 0\n", a.Show());
            // Bea's screen shows a kill message naming Ace, then the respawn button. Ace's kill
            // count and the room's kill count must no longer be zero.
            b.Until("Text: \"Ace <color=");
            b.Until("resetPanel/btnResurrection");
            wb = b.Show("world");
            Assert.NotEqual("0", Tank(wb, "ace").Groups[6].Value);
            Assert.DoesNotContain("ROOM_KILL_COUNT=0", wb);
            b.Do("call UI/resetPanel ResetButtonClick");
            // After Bea respawns, Ace must see her tank unhidden before he drives to within 2 of
            // the spot.
            World(a, w => !Tank(w, "bea").Groups[11].Success);
            // Ace picks up Bea's cubes: the kill and those take it to level 2.
            Drive(a, "ace", w => spot, 0, 2);
            // Bea's screen must show Ace's name, flag and level 2 together.
            b.Until("nicName: \"Ace\"\n  flagImage: [Olimpic-Movement]\n  levelText: \"2\"");
            b.Do("call UI CancelButtonClick");
            // After Bea closes that panel, Ace's room list must show Bea with score 0, in Blue for
            // Team and None for Melee.
            World(a, w => w.Contains("player bea Bea " + (team ? "Blue" : "None") + " score=0"));
        });
    }

    static string Enemies(string world)
    {
        // Joins the bracketed text that follows Scene on each enemy line, in print order, so two
        // printouts can be compared for change.
        return string.Join(" ", Regex.Matches(world, @"\nEnemy-\d+ \S+ Scene (\(.*?\))").Cast<Match>().Select(m => m.Groups[1].Value));
    }

    [Theory]
    [InlineData("StartMelee", "Melee")]
    [InlineData("startTeam", "Team")]
    public void WhenTheMasterLeavesTheOtherTakesOverTheSceneTheAiAndTheSpawners(string start, string scene)
    {
        Play(start, scene, (a, b, runA, runB) =>
        {
            // Bea waits until she holds all of Ace's enemies and spawners (seven in Team, five in
            // Melee), his tank and more than 40 of his cubes, and only then does Ace leave.
            World(b, w => Count(w, @"(Enemy-\d+|ResourcePoints/\w\(Clone\)|RangerNetManager\(Clone\)) ace/\d+ Scene") == (scene == "Team" ? 7 : 5)
                && Tank(w, "ace").Success && Count(w, @"ExperienceCube\(Clone\) ace/") > 40);
            // Escape opens the set panel, and Return takes Ace back to the Main scene, out of the
            // room.
            a.Do("key Escape\nwait 0.1\ncall UI/setPanel Return");
            a.Until("-- scene Main");
            // Bea must become master, nothing owned by ace may remain, and the four enemies and
            // the spawners must now be hers.
            var wb = World(b, w => w.Contains("room 1001 master bea"));
            Assert.False(Tank(wb, "ace").Success);
            Assert.DoesNotContain(" ace/", wb);
            Assert.Equal(4, Count(wb, @"Enemy-\d+ bea/\d+ Scene"));
            Assert.Equal(scene == "Team" ? 3 : 1, Count(wb, @"(ResourcePoints/\w|RangerNetManager)\(Clone\) bea/\d+ Scene"));
            // A second later the enemy text must have changed, which shows the AI now runs on
            // Bea's phone.
            Thread.Sleep(1000);
            Assert.NotEqual(Enemies(wb), Enemies(b.Show("world")));
            // Bea's crate must appear within 6 s, and in Melee the match clock text must move on.
            var clock = Regex.Match(b.Show(), "txtLastTime: \"(.*)\"").Groups[1].Value;
            b.Do("wait 6");
            wb = b.Show("world");
            Assert.Equal(1, Count(wb, @"Crate\(Clone\) bea/\d+ Scene"));
            if (scene == "Melee")
            {
                Assert.NotEqual(clock, Regex.Match(b.Show(), "txtLastTime: \"(.*)\"").Groups[1].Value);
            }
        });
    }

    // The gold shown once it has counted up.
    static int Gold(Live p)
    {
        // The gold text counts up, so two seconds pass before it is read.
        p.Do("wait 2");
        return int.Parse(Regex.Match(p.Show(), "gameEndPanel/txtGoldCount: \"(\\d+)\"").Groups[1].Value);
    }

    [Theory]
    [InlineData("StartMelee", "Melee")]
    [InlineData("startTeam", "Team")]
    public void TheMatchEndsOnBothSidesWithEachSidesRewards(string start, string scene)
    {
        Play(start, scene, (a, b, runA, runB) =>
        {
            World(b, w => Tank(w, "ace").Success);
            if (scene == "Team")
            {
                // Ace holds the middle point for red, which earns a point every 2 s; whenever the AI destroy him, he respawns and drives back.
                Drive(a, "ace", w => new[] { 0.0, 0.0 }, 0, 3);
                b.Until("Tips");
                // In Team, 80 rounds of 5 s allow up to 400 s of play. Each round stops on the end
                // panel, respawns Ace if he was destroyed, and drives him back to the middle.
                for (int s = 0; s < 400; s += 5)
                {
                    a.Do("wait 5");
                    var screen = a.Show();
                    if (screen.Contains("gameEndPanel"))
                    {
                        break;
                    }
                    if (screen.Contains("resetPanel/btnResurrection"))
                    {
                        a.Do("call UI/resetPanel ResetButtonClick");
                    }
                    Drive(a, "ace", w => new[] { 0.0, 0.0 }, 0, 3);
                }
            }
            else
            {
                // Melee simply lets 205 s of play pass.
                a.Do("wait 205");
            }
            a.Until("gameEndPanel", 90);
            b.Until("gameEndPanel", 30);
            int goldA = Gold(a), goldB = Gold(b);
            // Each save must hold 100 plus the gold shown on that player's end panel, and exactly
            // one played match.
            Assert.Equal(100 + goldA, runA.Save.Gold);
            Assert.Equal(100 + goldB, runB.Save.Gold);
            Assert.Equal(1, runA.Save.TotalPlayCount);
            Assert.Equal(1, runB.Save.TotalPlayCount);
            if (scene == "Team")
            {
                // Should the AI still win the point for blue, Bea's side wins.
                bool redWins = a.Show().Contains("gameEndPanel/txtTitle: \"Your team wins!\"");
                // The winning side earns 35 gold and the losing side 5.
                Assert.Equal(redWins ? new[] { 35, 5 } : new[] { 5, 35 }, new[] { goldA, goldB });
                return;
            }
            // Both go back to the hub and queue again: the second match holds each player's tank once.
            a.Do("call GameEndUI/sceneFader FadeTo Main\nwait 2\ncall UI " + start);
            a.Until("Queue!");
            b.Do("call GameEndUI/sceneFader FadeTo Main\nwait 2\ncall UI " + start);
            // After requeueing, each player must hold exactly two Tank4 clones and show no
            // exception anywhere in its whole output.
            foreach (var p in new[] { b, a })
            {
                p.Until("-- scene " + scene, 30);
                var w = World(p, x => Tank(x, "ace").Success && Tank(x, "bea").Success);
                Assert.Equal(2, Count(w, @"Tanks/Tank4\(Clone\) "));
                Assert.DoesNotContain("Exception", p.Text);
            }
        }, scene == "Melee");
    }
}
