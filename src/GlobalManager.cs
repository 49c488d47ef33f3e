/*
 * Holds the game's static session state and the operations that change the player's profile. Most
 * Add methods follow the same path. getUserData loads the save once through GameData, the method
 * changes the cached UserData, and saveUserData writes it back to disk. Some then refresh the main
 * UI found on the GameObject named UI, or push leaderboard figures to the server on a background
 * call. Scene changes go through Unity's SceneManager after the target is stored in a static
 * field.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using System.Linq;
using System;
using RangerNet;

/// <summary>
/// 全局管理器(负责数据初始化、存储等)
/// </summary>
public class GlobalManager
{
    /// <summary>
    /// 发布平台
    /// </summary>
    public const string releasePlatform = "AppStore";
    /// <summary>
    /// 记录日期字符串 格式为 20170529
    /// </summary>
    public static string serverDateStr = "20170529";
    /// <summary>
    /// 玩家名字本地记录 key
    /// </summary>
    public static string playerNamePrefKey = "PlayerName";
    /// <summary>
    /// 玩家图像本地记录 key
    /// </summary>
    public static string playerImagePrefKey = "PlayerImage";
    //游戏版本号
    public const string gameVersion = "1.0.5";

    public static bool isVerGameVersion = false;

    //背景音音量
    public const float MAX_SOUND_VOLUME = -2;

    /// <summary>
    /// 记录击杀数
    /// </summary>
    public const string ROOM_KILL_COUNT = "ROOM_KILL_COUNT";
    /// <summary>
    /// 记录模式
    /// </summary>
    public const string ROOM_CUSTOM_MODE = "ROOM_CUSTOM_MODE";

    public static string loadingSceneName = "Main";
    public static int selectLevel = 1;
    public static RangerNet.CustomRoomEvent CustomRoomEvent;
    public static int roomID = 0;
    public static string serverHost = Resources.Load<TextAsset>("ServerHost").text.Trim();
    /// <summary>
    /// 多语言
    /// </summary>
    public static Language language = Language.ChineseSimplified;
    /// <summary>
    /// 模式
    /// </summary>
    public static ModeCategory modeCategory;
    /// <summary>
    /// 存储用户信息
    /// </summary>
    public static UserData userData;

    /// <summary>
    /// 加载场景
    /// </summary>
    /// <param name="sceneName"></param>
    public static void loadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
    /// <summary>
    /// 加载loading场景
    /// </summary>
    /// <param name="sceneName"></param>
    public static void loadSceneLoading(string sceneName)
    {
        // Set before LoadScene so the value is already in place when the Loading scene starts.
        loadingSceneName = sceneName;
        SceneManager.LoadScene("Loading");
    }
    /// <summary>
    /// 加载关卡
    /// </summary>
    /// <param name="levelID"></param>
    public static void loadLevel(int levelID)
    {
        selectLevel = levelID;
        loadScene("Level");
    }
    /// <summary>
    /// 初始化用户信息
    /// </summary>
    /// <returns></returns>
    public static UserData getUserData()
    {
        // Loaded once from the save file and then kept in memory; the file has to exist, which
        // GameData.initUserData ensures.
        if (userData == null)
        {
            userData = GameData.getData<UserData>();
        }
        return userData;
    }
    /// <summary>
    /// 保存用户数据
    /// </summary>
    public static void saveUserData(UserData userData)
    {
        // Writes to disk first, then makes the passed object the cached one, so later getUserData
        // calls return it.
        GameData.saveData(userData);
        GlobalManager.userData = userData;
    }

    /// <summary>
    /// Adds the equipped runes' bonuses to a copy of the given tank and returns the copy, so the
    /// cached table row keeps its base figures from one spawn to the next.
    /// Rune values are summed per category. Attack and Life are then added as whole numbers
    /// (truncated, so 2.5 adds 2), while AttackSpeed and MoveSpeed scale by one plus the sum; other
    /// categories are ignored. Example: MoveSpeed 10 with runes of 0.1 and 0.05 gives 10 * 1.15 =
    /// 11.5, truncated to 11.
    /// </summary>
    public static TankData ApplyRuneBuff(TankData tank)
    {
        var userData = GlobalManager.getUserData();

        // i no rune no buff!
        if (userData.Runes.Count == 0) return tank;
        tank = LitJson.JsonMapper.ToObject<TankData>(LitJson.JsonMapper.ToJson(tank));

        // take tuple{ RuneCategory: RuneValue }
        var userRunes = GameData.getAllData<RuneData>();
        // The join keeps one row per equipped rune, so two slots holding the same rune count
        // twice; IDs absent from the rune table are dropped.
        var runes = from ur in userData.Runes
                    join r in userRunes
                    on ur.RuneID equals r.ID
                    select r;
        var buffs = new Dictionary<RuneCategory, double>();
        foreach (var r in runes)
        {
            RuneCategory category = (RuneCategory)r.Category;
            if (buffs.ContainsKey(category))
            {
                buffs[category] += r.RuneValue;
            }
            else
            {
                buffs[category] = r.RuneValue;
            }
        }

        // buff!
        foreach (var category in buffs.Keys)
        {
            var value = buffs[category];
            switch (category)
            {
                case RuneCategory.Attack:
                    tank.Power += (int) value;
                    break;
                case RuneCategory.AttackSpeed:
                    tank.ShootSpeed = (int)(tank.ShootSpeed * (1 + value));
                    break;
                case RuneCategory.Life:
                    tank.Life += (int) value;
                    break;
                case RuneCategory.MoveSpeed:
                    tank.MoveSpeed = (int) (tank.MoveSpeed * (1 + value));
                    break;
            }
        }

        return tank;
    }

    //把用户数据记录服务器、用于显示排行榜。
    public static void recordData()
    {
        var ud = GlobalManager.getUserData();
        var action = new AsyncEventHandler(updateData);
        // Runs updateData through the delegate's BeginInvoke, off the calling thread, with level
        // fixed at 1; no callback is passed and the caller does not wait.
        action.BeginInvoke(ud.DeviceID, 1, ud.Rank, ud.Wave, ud.ChickenCount, null, null);
    }

    public delegate void AsyncEventHandler(string deviceID, int level, int rank, int wave, int chickenCount);

    /// <summary>
    /// Skips the call when the device ID is empty and swallows any exception, so a failed upload
    /// only means a missing leaderboard update. The figures reach ApiManager.Update in the order
    /// rank, chickenCount, wave.
    /// </summary>
    static void updateData(string deviceID, int level, int rank, int wave, int chickenCount)
    {
        try
        {
            if (!string.IsNullOrEmpty(deviceID))
            {
                ApiManager.Update(deviceID, level, rank, chickenCount, wave);
            }
        }
        catch (System.Exception)
        {
        }
    }
    /// <summary>
    /// 增加gem
    /// </summary>
    /// <param name="count"></param>
    public static void AddCurrencyGem(int count)
    {
        UserData userData = getUserData();
        userData.CurrencyGem += count;
        saveUserData(userData);
        GameObject UI = GameObject.Find("UI");
        if (UI != null)
        {
        }
    }
    /// <summary>
    /// 增加金币
    /// </summary>
    /// <param name="count"></param>
    public static void AddGold(int count)
    {
        UserData userData = getUserData();
        // The count is added without checks, so a negative value takes gold away and can push the
        // balance below zero; the gold label is only updated when the main UI is in the scene.
        userData.Gold += count;
        saveUserData(userData);
        GameObject UI = GameObject.Find("UI");
        if (UI != null)
        {
            MainUIController mainUI = UI.GetComponent<MainUIController>();
            if (mainUI != null)
            {
                mainUI.txtGold.text = userData.Gold.ToString();
            }
        }
    }
    /// <summary>
    /// 增加死亡僵尸数
    /// </summary>
    /// <param name="count"></param>
    public static void AddChickenCount(int count)
    {
        UserData userData = getUserData();
        // recordData reads this same cached profile, so the upload carries the updated count.
        userData.ChickenCount += count;
        saveUserData(userData);
        //上传数据到服务器
        recordData();
    }
    /// <summary>
    /// 增加杆位分
    /// </summary>
    /// <param name="count"></param>
    public static void AddStar(int count)
    {
        UserData userData = getUserData();
        userData.Rank += count;
        //获取梯队信息
        List<LadderLevelData> ladderLevelList = GameData.getAllData<LadderLevelData>();
        // Takes the first row as the floor and the last as the ceiling, which holds only if the
        // ladder table is sorted by ascending Rank; an empty table throws here.
        LadderLevelData bottomLadderLevel = ladderLevelList[0];
        LadderLevelData topLadderLevel = ladderLevelList[ladderLevelList.Count - 1];
        // Clamps into that range: with rows from 0 to 100, a Rank of 98 plus 5 becomes 100 and 3
        // minus 10 becomes 0.
        if (userData.Rank < bottomLadderLevel.Rank)
        {
            userData.Rank = bottomLadderLevel.Rank;
        }
        if (userData.Rank > topLadderLevel.Rank)
        {
            userData.Rank = topLadderLevel.Rank;
        }
        saveUserData(userData);
        //上传数据到服务器
        recordData();
        GameObject UI = GameObject.Find("UI");
        if (UI != null)
        {
            MainUIController mainUI = UI.GetComponent<MainUIController>();
            if (mainUI != null)
            {
                // Refreshes the profile panel only when the main UI is loaded; in other scenes
                // nothing is refreshed.
                mainUI.InitUserInfo();
            }
        }
    }
    /// <summary>
    /// 增加玩家经验
    /// </summary>
    /// <param name="experience"></param>
    public static void AddLevelExperience(int experience)
    {
        // Reads the cached userData field directly, so getUserData must have loaded the profile
        // already. The last grade row marks the level cap.
        int OldExperience = userData.Experience + experience;
        int currentLevel = userData.Level;
        var gradeList = GameData.getAllData<GradeData>();
        GradeData topGradeData = gradeList[gradeList.Count - 1];
        if (topGradeData.Level > userData.Level)
        {
            // First throws when no grade row has the current level, so the table needs a row for
            // every level below the cap.
            int oldMaxExperience = gradeList.First(a => a.Level == currentLevel).Experience;//当前等级对应需要的经验数
            if (OldExperience >= oldMaxExperience)
            {
                userData.Level += 1;//加一级
                userData.Experience = OldExperience - oldMaxExperience;//经验数
                // Recursing with 0 spends leftover experience that covers several levels. Example:
                // level 1 needs 100, level 2 needs 200 and level 3 is the top. 80 current plus 250
                // gained gives level 2 with 230; the recursion gives level 3 with 30, and the next
                // call resets it to 0 at the cap. The save is written at each step.
                AddLevelExperience(0);
            }
            else
            {
                userData.Experience += experience;
            }
        }
        else
        {
            // At the cap, experience is always reset to 0 instead of growing.
            userData.Experience = 0;
        }
        saveUserData(userData);
    }
    /// <summary>
    /// 记录广告展示次数
    /// </summary>
    public static void AddAdShowCount()
    {
        UserData userData = getUserData();
        userData.AdsShowCount++;
        saveUserData(userData);
    }
    /// <summary>
    /// 获取杆位title
    /// </summary>
    /// <param name="rank"></param>
    /// <returns></returns>
    public static string GetRankTitle(int rank)
    {
        // Picks the row with the largest Rank that is not above the given rank, assuming ascending
        // order. With rows at 0, 10 and 20, rank 15 yields the row at 10 and rank 25 the row at
        // 20. A rank below the first row leaves the empty LadderLevelData, whose Title is null.
        List<LadderLevelData> ladderLevelList = GameData.getAllData<LadderLevelData>();
        LadderLevelData ladderLevelData = new LadderLevelData();
        for (int i = 0; i < ladderLevelList.Count; i++)
        {
            if (i != ladderLevelList.Count - 1)
            {
                if (rank >= ladderLevelList[i].Rank && rank < ladderLevelList[i + 1].Rank)
                {
                    ladderLevelData = ladderLevelList[i];
                    break;
                }
            }
            else
            {
                if (rank >= ladderLevelList[i].Rank)
                {
                    ladderLevelData = ladderLevelList[i];
                }
            }
        }
        return ladderLevelData.Title;
    }
    /// <summary>
    /// 记录玩完游戏
    /// </summary>
    public static void AddTotalPlay(bool isSuccess)
    {
        UserData userData = getUserData();
        userData.TotalPlayCount++;
        // Every game counts once in TotalPlayCount and once in either the success or the failure
        // total.
        if (isSuccess)
        {
            userData.TotalSuccessCount++;
        }
        else
        {
            userData.TotalFailureCount++;
        }
        saveUserData(userData);
    }
    /// <summary>
    /// mvp数量
    /// </summary>
    public static void AddMvpCount()
    {
        UserData userData = getUserData();
        userData.TotalMVPCount++;
        saveUserData(userData);
    }
    /// <summary>
    /// 击杀僵尸总数
    /// </summary>
    /// <param name="count"></param>
    public static void AddKillCount(int count)
    {
        UserData userData = getUserData();
        userData.TotalKillCount += count;
        saveUserData(userData);
    }
}
