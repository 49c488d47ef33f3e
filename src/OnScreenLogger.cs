using System.Collections.Generic;
using UnityEngine;
public class OnScreenLogger : MonoBehaviour
{
    private static OnScreenLogger instance;


    // Debug display layer
    const int DebugLayer = 10;

    // Fixed values
    const int LogWidth = 300;
    const int LogHeight = 24;
    const int MarginBottom = 100;
    const int MarginLeft = 100;

    // Log lifespan time
    const float LogLifetime = 5.0f;
    const float LogStartFadingTime = 4.0f;

    // GUIText managment
    class Log
    {
        public GUIText mLog;    // GUIText object
        public float mTime;     // Log lifetime
        public Log(GUIText log,
                 float time)
        {
            mLog = log;
            mTime = time;
        }
    };

    private List<Log> mLogs = new List<Log>();
    const int LogFontSize = 18;

    /*******************************************************/
    /**** Static helpers ***********************************/
    /*******************************************************/

    /// <summary>
    /// 静态方法发送OnScreenLogger消息
    /// </summary>
    /// <param name="text"></param>
    /// <param name="color"></param>
    public static void LogMessage(string text, Color color)
    {
        if (instance != null)
        {
            GUIText log = instance.InsertLog();
            log.text = text;
            log.color = color;
        }
    }
    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }
    void Update()
    {
        List<Log> deadLogs = new List<Log>();
        float deltaTime = Time.deltaTime;

        // Update all logs
        foreach (Log log in mLogs)
        {
            // Update time
            log.mTime += deltaTime;

            // Are we destroying the log?
            if (log.mTime > LogLifetime)
            {
                deadLogs.Add(log);
            }
            else if (log.mTime > LogStartFadingTime)
            {
                Color color = log.mLog.color;
                color.a = 1.0f - (log.mTime - LogStartFadingTime) / (LogLifetime - LogStartFadingTime);
                log.mLog.color = color;
            }
        }

        // Destroy all dead logs
        foreach (Log log in deadLogs)
        {
            Destroy(log.mLog.gameObject);
            mLogs.Remove(log);
        }
    }

    GUIText InsertLog()
    {
        // Sets the new local position
        foreach (Log log in mLogs)
        {
            Vector3 pos = log.mLog.transform.position;
            pos.y += LogHeight / (float)Screen.height;
            log.mLog.transform.position = pos;
        }

        // New gameObject: we parent it to the helper
        GUIText guiText = new GameObject("Log", typeof(GUIText)).GetComponent<GUIText>();
        guiText.gameObject.layer = DebugLayer;
        guiText.fontSize = LogFontSize;
        guiText.gameObject.hideFlags = HideFlags.HideInHierarchy;
        GameUtility.Parent(guiText.transform, this.transform);


        // Save this new log
        mLogs.Add(new Log(guiText, 0.0f));

        // Convert from pixel space to normalized position
        Vector2 position = new Vector2(MarginLeft, MarginBottom);
        guiText.transform.position = new Vector3(position.x / Screen.width, position.y / Screen.height);

        // And return the newly created guiText
        return guiText;
    }

}
