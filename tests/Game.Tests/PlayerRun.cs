using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using LitJson;
using UnityEngine;
using Xunit;

// The game's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the player (stubs/Player) as a child process on a fresh data folder, as a user starts it, and
/// reads that folder's save file and PlayerPrefs.
/// </summary>
public sealed class PlayerRun : IDisposable
{
    /// <summary>From the start screen to the hub; and on into an offline Melee match.</summary>
    public const string ToHub = "call UI ProgressToNextScene\nwait 2\n", ToMelee = ToHub + "call UI StartMelee\nwait 4\n";

    public static readonly string Player = new Uri(typeof(SceneTable).Assembly.CodeBase).LocalPath;

    public readonly string Data = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));

    public PlayerRun()
    {
        Directory.CreateDirectory(Data);
    }

    /// <summary>A player who has played before: past the training, named Ace in PlayerPrefs.</summary>
    public static PlayerRun Returning(Action<UserData> change = null)
    {
        var run = new PlayerRun();
        var save = run.Save;
        save.MainGuided = 1;
        if (change != null)
        {
            change(save);
        }
        run.Save = save;
        File.WriteAllText(Path.Combine(run.Data, "PlayerPrefs.txt"), "PlayerName Ace");
        return run;
    }

    string SaveFile
    {
        get { return Path.Combine(Data, "UserData.json"); }
    }

    /// <summary>The save file; before the first start, the game's default save.</summary>
    public UserData Save
    {
        get { return JsonMapper.ToObject<UserData>(File.ReadAllText(File.Exists(SaveFile) ? SaveFile : Path.Combine(Runtime.resourcesRoot, "GameData", "UserData.json"))); }
        set { File.WriteAllText(SaveFile, JsonMapper.ToJson(value)); }
    }

    public string Pref(string key)
    {
        var file = Path.Combine(Data, "PlayerPrefs.txt");
        var pairs = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split(' ').Select(Uri.UnescapeDataString).ToArray()) : new string[0][];
        return pairs.Where(p => p[0] == key).Select(p => p[1]).FirstOrDefault();
    }

    /// <summary>Starts the player on the data folder with the options, its streams redirected.</summary>
    public Process Start(string options)
    {
        return Process.Start(new ProcessStartInfo("mono", "\"" + Player + "\" --data \"" + Data + "\" " + options)
        {
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            StandardOutputEncoding = Encoding.UTF8,
        });
    }

    /// <summary>Runs the commands and returns the transcript, which must show no game exception.</summary>
    public string Run(string script, string options = "")
    {
        var file = Path.GetTempFileName();
        File.WriteAllText(file, script);
        using (var p = Start("--script \"" + file + "\" " + options))
        {
            var output = p.StandardOutput.ReadToEndAsync();
            var errors = p.StandardError.ReadToEndAsync();
            bool done = p.WaitForExit(30000);
            if (!done)
            {
                p.Kill();
            }
            File.Delete(file);
            var transcript = output.Result + errors.Result;
            Assert.True(done && !transcript.Contains("Exception:"), transcript);
            return transcript;
        }
    }

    /// <summary>The transcript split at each "show": [1] is what the first one printed.</summary>
    public string[] Shows(string script, string options = "")
    {
        return Run(script, options).Split(new[] { "> show" }, StringSplitOptions.None);
    }

    public void Dispose()
    {
        Directory.Delete(Data, true);
    }
}
