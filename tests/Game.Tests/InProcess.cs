using System;
using System.IO;
using RangerNet;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Builds a scene of the player's table in this process, offline, for tests that need the world:
/// the engine starts over, the save is the game's default one with the change applied, and the
/// scene has run for a second.
/// </summary>
public static class InProcess
{
    static bool s_Loaded;

    public static void Load(string scene, ModeCategory mode, Action<UserData> change = null)
    {
        Runtime.Reset();
        if (!s_Loaded)
        {
            SceneTable.Load(Path.GetDirectoryName(new Uri(typeof(SceneTable).Assembly.CodeBase).LocalPath));
            s_Loaded = true;
        }
        GlobalManager.language = Language.English;
        GlobalManager.userData = GameData.getResourcesData<UserData>();
        GlobalManager.userData.Name = "Ace";
        if (change != null)
        {
            change(GlobalManager.userData);
        }
        GlobalManager.modeCategory = mode;
        RangerNetwork.userID = "me";
        RangerNetwork.OffLine = true;
        SceneManager.LoadScene(scene);
        Runtime.Run(1.1f);
    }
}
