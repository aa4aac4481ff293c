// Stand-in for Unity's SceneManagement (scenes are built by the host's registered builders), Analytics
// (each event printed) and Advertisements (a plain ad service: always ready, every ad ends Finished).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        /// <summary>
        /// The name is built from the build index, unlike Unity, which gives the scene asset's
        /// name. isLoaded is always true here.
        /// </summary>
        public string name { get { return "Scene" + buildIndex; } }
        public bool isLoaded { get { return true; } }
        public GameObject[] GetRootGameObjects()
        {
            var l = new List<GameObject>();
            foreach (var g in Engine.SceneObjects()) if (g.transform.parent == null) l.Add(g);
            return l.ToArray();
        }
    }

    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(sceneBuildIndex); }
        public static Scene GetActiveScene() { return new Scene { buildIndex = Application.loadedLevel }; }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? "" : " {" + string.Join(", ", eventData.Select(kv => kv.Key + ": " + kv.Value)) + "}";
            Debug.Log("[Analytics] " + customEventName + data);
            return AnalyticsResult.Ok;
        }
        public static AnalyticsResult CustomEvent(string customEventName) { return CustomEvent(customEventName, null); }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
        public string gamerSid { get; set; }
    }

    public static class Advertisement
    {
        public static bool isInitialized { get { return true; } }
        public static bool isShowing { get; private set; }
        public static bool isSupported { get { return true; } }
        /// <summary>
        /// Both Initialize overloads ignore their arguments, unlike Unity, which starts the ad
        /// service for the given game id.
        /// </summary>
        public static void Initialize(string gameId) { }
        public static void Initialize(string gameId, bool testMode) { }
        public static bool IsReady() { return true; }
        public static bool IsReady(string placementId) { return true; }
        public static void Show(ShowOptions options) { Show(null, options); }
        public static void Show(string placementId = null, ShowOptions options = null)
        {
            Debug.Log("[Advertisement] Show " + (placementId ?? "video"));
            if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
        }
    }
}
