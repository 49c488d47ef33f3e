/*
 * Loads game content and the player's save for the rest of the game. Localized texts and typed
 * tables come from Unity Resources under GameData/<language>/; each is parsed once and kept in a
 * static cache. The save file lives on disk under getSystemPath and is read and written as JSON
 * with LitJson. initUserData has to run before getData<UserData>, so that the save file exists.
 */
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using LitJson;
using System.Reflection;

/// <summary>
/// 游戏数据
/// </summary>
public class GameData
{
    /// <summary>
    /// 数据缓存
    /// </summary>
    public static Dictionary<string, object> dataCache = new Dictionary<string, object>();
    /// <summary>
    /// 多语言文本数据字典
    /// </summary>
    public static Dictionary<string, string> dicTextData;
    /// <summary>
    /// 根据key获取语言
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static string getText(string key)
    {
        var result = string.Empty;
        // Built lazily on the first call from the current GlobalManager.language and not rebuilt
        // afterwards, so after a language change the old texts stay until dicTextData is set back
        // to null.
        if (dicTextData == null)
        {
            dicTextData = new Dictionary<string, string>();
            var lanStr = GlobalManager.language.ToString();
            //Resources.Load获取内部的文件
            //加上Application.persistentDataPath+"/";就是获取外部文件 
            var txtData = Resources.Load<TextAsset>("GameData/" + lanStr + "/TextData");
            //分割所有数据
            var txtlines = txtData.text.Split('\n');

            for (int i = 0; i < txtlines.Length; i++)
            {
                //把每行数据分割成键和值
                var txtLineLevels = txtlines[i].Split('|');
                // Each line is key|value. A line without '|' is skipped and anything after a
                // second '|' is dropped, so 'a|b|c' stores b under a; a key that appears twice
                // makes Add throw.
                if (txtLineLevels.Length > 1)
                {
                    dicTextData.Add(txtLineLevels[0], txtLineLevels[1]);
                }
            }
        }
        // TryGetValue overwrites result, so an unknown key returns null rather than the empty
        // string set above.
        dicTextData.TryGetValue(key, out result);
        return result;
    }

    /// <summary>
    /// 获取所有数据
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static List<T> getAllData<T>()
    {
        Type type = typeof(T);
        object jsonObj = null;
        // The cache key is the type's name as given by ToString, which is also the name of the
        // resource file.
        dataCache.TryGetValue(type.ToString(), out jsonObj);
        if (jsonObj == null)
        {
            string lanStr = GlobalManager.language.ToString();
            string jsonDate = Resources.Load<TextAsset>("GameData/" + lanStr + "/" + type.ToString()).text;
            jsonObj = JsonMapper.ToObject<List<T>>(jsonDate);
            // Every caller later gets this same list instance, so changing its items changes them
            // for all readers. clearCache<T> drops the list so that the next call reloads it, for
            // example in the new language.
            dataCache[type.ToString()] = jsonObj;
        }

        return jsonObj as List<T>;
    }
    /// <summary>
    /// 清除缓存数据
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public static void clearCache<T>()
    {
        Type type = typeof(T);
        dataCache.Remove(type.ToString());
    }
    /// <summary>
    /// 获取单个数据
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="ID"></param>
    /// <returns></returns>
    public static T getSingleData<T>(int ID)
    {
        Type type = typeof(T);
        // T needs a readable int property called ID, or the lookup below throws.
        PropertyInfo IDPro = type.GetProperty("ID");
        List<T> dataList = GameData.getAllData<T>();
        // Linear scan of the cached list: the first row with the ID wins, and default(T), which is
        // null for these classes, is returned when no row matches.
        foreach (T item in dataList)
        {
            object propVal = IDPro.GetValue(item, null);
            int _ID = (int)propVal;

            if (_ID == ID)
            {
                return item;
            }
        }
        return default(T);
    }
    /// <summary>
    /// 获取数据
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static T getData<T>()
    {
        Type type = typeof(T);
        // Reads from the writable save folder, not from Resources; File.ReadAllText throws when
        // the file is missing.
        string dataPath = getSystemPath() + type.ToString() + ".json";
        string strData = File.ReadAllText(dataPath);
        return JsonMapper.ToObject<T>(strData);
    }
    /// <summary>
    /// 获取游戏内置JSON数据
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static T getResourcesData<T>()
    {
        Type type = typeof(T);
        // Unlike getAllData, this path has no language folder and the result is not cached.
        string tempPath = "GameData/" + type.ToString();
        string inner_jsonDatas = Resources.Load<TextAsset>(tempPath).text;
        return JsonMapper.ToObject<T>(inner_jsonDatas);
    }
    /// <summary>
    /// 初始化用户数据
    /// </summary>
    public static void initUserData()
    {
        string tempPath = getSystemPath() + "UserData.json";
        // Only a missing save file is seeded from the bundled default; an existing file is never
        // overwritten.
        if (!File.Exists(tempPath))
        {
            UserData data = getResourcesData<UserData>();
            saveData<UserData>(data);
        }
    }
    /// <summary>
    /// 保存数据
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="data"></param>
    public static void saveData<T>(T data)
    {
        Type type = typeof(T);
        string jsonStr = JsonMapper.ToJson(data);
        string tempPath = getSystemPath() + type.ToString() + ".json";
        FileUtils.writeFile(tempPath, jsonStr);
    }
    /// <summary>
    /// 获取系统路径
    /// </summary>
    /// <returns></returns>
    public static string getSystemPath()
    {
        // Desktop editors and players keep the file in the game's data folder; every other
        // platform uses persistentDataPath.
        if (Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.OSXEditor
            || Application.platform == RuntimePlatform.WindowsPlayer
            || Application.platform == RuntimePlatform.OSXPlayer)
        {
            return Application.dataPath + "/";
        }
        else
        {
            return Application.persistentDataPath + "/";
        }
    }
}
