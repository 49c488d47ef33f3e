/*
 * Tests the hub through the player executable. Each run starts from a returning save with level 3,
 * 15 experience, 250 gold and a chosen rank, then checks the header, which buildings let the tank
 * in, and the settings panel.
 */
using System.IO;
using Xunit;

// Jobs 2 to 4 of issue 4: the hub's header, driving into the buildings, the settings panel.
public class HubTests
{
    static PlayerRun Returning(int rank = 0)
    {
        return PlayerRun.Returning(save =>
        {
            save.Level = 3;
            save.Experience = 15;
            save.Rank = rank;
            save.Gold = 250;
        });
    }

    [Fact]
    public void HeaderShowsTheProfileAndNetManagerIsMadeOnce()
    {
        using (var run = Returning(14))
        {
            // Into the Melee building, back from Loading: Main starts a second time.
            var t = run.Run(PlayerRun.ToHub + "show\naxis 0 -1\nwait 2.5\naxis 0 0\ncall UI CancelButtonClick\nwait 1\ncall NetManager(Clone)[1] DisConnect");
            // Rank 14 is two stars past Sergeant's 12, hence star-2.
            foreach (var line in new[] { "txtName: \"Ace\"", "txtLevel: \"Lv3\"", "progressImage: size 225x32", "labRank: \"Sergeant\"", "iconRank: [rank_03]", "iconRankStar: [star-2]", "txtGold: \"250\"" })
            {
                Assert.Contains(line, t);
            }
            Assert.Contains("-- scene Loading", t);
            Assert.Contains("! no object NetManager(Clone)[1]", t);
            Assert.True(File.Exists(Path.Combine(run.Data, "device-id.txt")));
        }
    }

    [Theory]
    [InlineData("1 0", "Finish the training first.")]
    [InlineData("-1 0", "Reach 12 stars (Sergeant) to unlock Team battles.")]
    [InlineData("-0.8 0.6", "Reach 24 stars (Captain) to unlock Defense.")]
    public void GatedBuildingShowsItsTip(string axis, string tip)
    {
        using (var run = Returning())
        {
            // At rank 0 with training unfinished, each direction reaches a gated building: its tip
            // shows and no Loading follows.
            var t = run.Run(PlayerRun.ToHub + "axis " + axis + "\nwait 1.5\nshow\nwait 2");
            Assert.Contains("Tips(Clone)/Text: \"" + tip + "\"", t);
            Assert.DoesNotContain("-- scene Loading", t);
        }
    }

    [Fact]
    public void SettingsPanelOpensByButtonBuildingAndEscapeAndCloses()
    {
        using (var run = Returning())
        {
            // The panel opens by button, by Escape and by driving along 0.8 -0.6, closing in
            // between.
            var shows = run.Shows(PlayerRun.ToHub + "call UI ShowConfigPanel\nshow\ncall UI/mainSetPanel CloseClick\nshow\nkey Escape\nshow\n" +
                "call UI/mainSetPanel CloseClick\naxis 0.8 -0.6\nwait 1.5\nshow");
            Assert.Contains("mainSetPanel/txtTitle: \"Settings\"", shows[1]);
            Assert.DoesNotContain("mainSetPanel", shows[2]);
            Assert.Contains("mainSetPanel/txtTitle: \"Settings\"", shows[3]);
            Assert.Contains("mainSetPanel/txtTitle: \"Settings\"", shows[4]);
        }
    }
}
