/*
 * Tests the start screen through a new player run. Each test runs a short script and checks the
 * transcript, the stored preferences read by run.Pref, or the save in run.Save. The tests cover
 * the name field, the flag picker, the privacy link and toggle, and which scene Start leads to for
 * a new or a returning player.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// Job 1 of issue 4: the start screen (SplashUIController, FlagPanel, FlagImage, SceneFader).
public class StartScreenTests
{
    [Fact]
    public void NameFieldShowsARandomNameThenTheSavedOne()
    {
        using (var run = new PlayerRun())
        {
            // The first snapshot shows a random name that is also stored as PlayerName. ChangeName
            // must then draw a different one.
            var names = Regex.Matches(run.Run("show\ncall UI ChangeName\nshow"), "inputField: input \"(.+)\"");
            Assert.Equal(run.Pref("PlayerName"), names[0].Groups[1].Value);
            Assert.NotEqual(names[0].Groups[1].Value, names[1].Groups[1].Value);
            // Overwriting the preferences file in the run's data folder replaces the stored name,
            // and the next run must show it in the field.
            File.WriteAllText(Path.Combine(run.Data, "PlayerPrefs.txt"), "PlayerName Ace");
            Assert.Contains("inputField: input \"Ace\"", run.Run("show"));
        }
    }

    [Fact]
    public void PickedFlagIsStoredAndShown()
    {
        using (var run = new PlayerRun())
        {
            // Opens the flag panel and clicks the fourth flag image (index 3). The choice must
            // show on the flag button and be stored as PlayerImage.
            var t = run.Run("call UI ShowFlagPanel\nshow\ncall UI/flagPanel/content/FlagImage(Clone)[3] ImageClick\nshow");
            Assert.Contains("flagPanel/content/FlagImage(Clone)[3]: [Japan]  button", t);
            Assert.Contains("btnFlag: [Japan]", t);
            Assert.Equal("Japan", run.Pref("PlayerImage"));
        }
    }

    [Fact]
    public void PrivacyPolicyOpensTheEnglishAddress()
    {
        using (var run = new PlayerRun())
        {
            // Opening the policy shows up only as the OpenURL line that the run prints.
            Assert.Contains("OpenURL http://privacy.example/privacy/en.html", run.Run("call UI PrivacyPolicyClick"));
        }
    }

    [Fact]
    public void StartWithoutPrivacyShowsTip92AndStays()
    {
        using (var run = new PlayerRun())
        {
            // With privacy unticked, Start only shows a tip. Even 2.5 s later no Loading scene has
            // begun, and no name has been saved.
            var t = run.Run("toggle UI/toglePrivacy off\ncall UI ProgressToNextScene\nwait 0.5\nshow\nwait 2");
            Assert.Contains("Tips(Clone)/Text: \"Please accept the privacy policy first.\"", t);
            Assert.DoesNotContain("-- scene Loading", t);
            Assert.Equal("", run.Save.Name);
        }
    }

    [Fact]
    public void FirstStartSavesTheNameAndLoadsTraining()
    {
        using (var run = new PlayerRun())
        {
            // The name is typed before starting. A first start goes through Loading into Training
            // and saves the name.
            var t = run.Run("type UI/inputField Ace\n" + PlayerRun.ToHub);
            Assert.Contains("-- scene Loading\n-- scene Training", t);
            Assert.Equal("Ace", run.Save.Name);
        }
    }

    [Fact]
    public void LaterStartGoesToTheHub()
    {
        using (var run = PlayerRun.Returning())
        {
            // A returning player goes straight to Main, with no Loading scene line.
            var t = run.Run(PlayerRun.ToHub);
            Assert.Contains("-- scene Main", t);
            Assert.DoesNotContain("-- scene Loading", t);
        }
    }
}
