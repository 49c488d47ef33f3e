using System;
using System.IO;
using RangerNet;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds a scene of the player's table in this process, offline and without internet (as the player's
/// --offline), for tests that need the world: the engine starts over, the save is the game's default
/// one with the change applied, and the scene has run for a second.
/// </summary>
public static class InProcess
{
    static bool s_Loaded;

    public static void Load(string scene, ModeCategory mode, Action<UserData> change = null)
    {
        Runtime.Reset();
        if (!s_Loaded)
        {
            SceneTable.Load(Path.GetDirectoryName(PlayerRun.Player));
            s_Loaded = true;
        }
        Runtime.internetReachability = NetworkReachability.NotReachable;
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

    public static string Text(string path)
    {
        return GameObject.Find(path).GetComponent<Text>().text;
    }

    /// <summary>The tip showing now, or null.</summary>
    public static string Tip()
    {
        var tip = GameObject.FindGameObjectWithTag("Tips");
        return tip == null ? null : tip.GetComponentInChildren<Text>().text;
    }

    /// <summary>A "down", "drag" or "up" on the fire panel at that height.</summary>
    public static void Pointer(string kind, float y)
    {
        var data = new PointerEventData(EventSystem.current) { position = new Vector2(0, y) };
        var fire = GameObject.Find("UI/FirePanel").GetComponent<EventTriggerListener>();
        if (kind == "down")
        {
            fire.OnPointerDown(data);
        }
        else if (kind == "up")
        {
            fire.OnPointerUp(data);
        }
        else
        {
            fire.OnDrag(data);
        }
    }
}
