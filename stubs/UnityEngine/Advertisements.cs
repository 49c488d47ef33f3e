// Stand-in for the ad service (UnityEngine.Advertisements), written from the game's callers: every ad is ready
// once initialised and is reported as watched to the end.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        internal static string s_GameId;

        public static void Initialize(string gameId)
        {
            s_GameId = gameId;
        }

        public static bool IsReady(string placementId)
        {
            return s_GameId != null;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("Advertisement " + placementId);
            if (showOptions != null && showOptions.resultCallback != null)
            {
                showOptions.resultCallback(ShowResult.Finished);
            }
        }
    }
}
