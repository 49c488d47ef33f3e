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

    /// <summary>Runs the commands and returns the transcript, which must show no game exception.</summary>
    public string Run(string script, string options = "")
    {
        var file = Path.GetTempFileName();
        File.WriteAllText(file, script);
        var info = new ProcessStartInfo("mono", string.Format("\"{0}\" --data \"{1}\" --script \"{2}\" {3}", new Uri(typeof(SceneTable).Assembly.CodeBase).LocalPath, Data, file, options))
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            StandardOutputEncoding = Encoding.UTF8,
        };
        using (var p = Process.Start(info))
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

    public void Dispose()
    {
        Directory.Delete(Data, true);
    }
}
