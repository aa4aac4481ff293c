// Stand-in for Unity's runtime statics: Time (advanced by the host's frames), Screen, Application, Input
// (touches, mouse and keys fed by the host), Debug (one line each on the output), PlayerPrefs (saved to a
// file in persistentDataPath), SystemInfo and GUI.Button.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time, deltaTime, smoothDeltaTime, unscaledDeltaTime, fixedTime, timeSinceLevelLoad;
        public static float fixedDeltaTime = 0.02f, timeScale = 1f;
        public static int frameCount;
        /// <summary>
        /// Returns the same host-advanced frame time as time, unlike Unity, where
        /// realtimeSinceStartup is wall-clock time that keeps counting between frames.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
        public static float unscaledTime { get { return time; } }
        /// <summary>
        /// Each frame sets deltaTime to the raw dt without applying timeScale and never advances
        /// fixedTime, unlike Unity, where deltaTime is the unscaled step times timeScale and
        /// fixedTime moves in fixedDeltaTime steps.
        /// </summary>
        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = smoothDeltaTime = unscaledDeltaTime = dt;
            time += dt;
            timeSinceLevelLoad += dt;
        }
        internal static void Reset() { time = deltaTime = smoothDeltaTime = unscaledDeltaTime = fixedTime = timeSinceLevelLoad = 0; frameCount = 0; timeScale = 1; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

    public static class Screen
    {
        internal static int _width = 1024, _height = 768;
        public static int width { get { return _width; } }
        public static int height { get { return _height; } }
        public static float dpi = 160f;
        internal static int _sleepTimeout = SleepTimeout.SystemSetting;
        // a change prints one line, as the device would switch its screen timeout
        public static int sleepTimeout
        {
            get { return _sleepTimeout; }
            set
            {
                if (value == _sleepTimeout) return;
                _sleepTimeout = value;
                Debug.Log("[Screen] sleepTimeout " + (value == SleepTimeout.NeverSleep ? "NeverSleep" : value == SleepTimeout.SystemSetting ? "SystemSetting" : value.ToString()));
            }
        }
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft = true, autorotateToLandscapeRight = true;
        public static bool fullScreen = true;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17, BlackBerryPlayer = 22 }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        internal static string _persistentDataPath = Path.Combine(Path.GetTempPath(), "worldofcars-standin");
        internal static bool _quit;
        public static string persistentDataPath { get { Directory.CreateDirectory(_persistentDataPath); return _persistentDataPath; } }
        public static string temporaryCachePath { get { return persistentDataPath; } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        /// <summary>
        /// Always reports an Android phone player, whatever machine runs it, unlike Unity, which
        /// reports the actual platform.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static int targetFrameRate = -1;
        public static bool runInBackground;
        public static SystemLanguage systemLanguage = LanguageOf(CultureInfo.CurrentUICulture);
        // the machine's UI culture (LANG), by its language's English name
        static SystemLanguage LanguageOf(CultureInfo culture)
        {
            while (culture.Parent.Name != "") culture = culture.Parent;
            SystemLanguage language;
            return Enum.TryParse(culture.EnglishName, out language) ? language : SystemLanguage.Unknown;
        }
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int loadedLevel { get; internal set; }
        public static string version = "1.0";
        public static string productName = "World of Cars";
        /// <summary>
        /// Only logs the URL, whereas Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("[OpenURL] " + url); }
        /// <summary>
        /// Only sets a flag and logs, whereas Unity ends the player application.
        /// </summary>
        public static void Quit() { _quit = true; Debug.Log("[Quit]"); }
        [Obsolete] public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// These are fixed values here, where Unity reads them from the device; only deviceName and
        /// processorCount come from the machine.
        /// </summary>
        public static string deviceModel { get { return "StandIn"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string deviceUniqueIdentifier { get { return "standin-device"; } }
        public static string operatingSystem { get { return "Android OS (stand-in)"; } }
        public static string processorType { get { return "x86_64"; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int systemMemorySize { get { return 2048; } }
        public static string graphicsDeviceName { get { return "None"; } }
        public static string graphicsDeviceVersion { get { return "None"; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static string graphicsDeviceType { get { return "Null"; } }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return StandIn.Host.DebugBuild; } }
        public static void Log(object message) { StandIn.Host.Print(message == null ? "Null" : message.ToString()); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { StandIn.Host.Print("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { StandIn.Host.Print("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception e) { Engine.LogException(e); }
        /// <summary>
        /// Draws nothing, whereas in Unity these lines show in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Changes live in memory until Save writes the whole dictionary to the JSON file, unlike
        /// Unity, which also writes them out when the application quits; if persistentDataPath
        /// changes, unsaved values are dropped and the new file is read.
        /// </summary>
        static Dictionary<string, JsonElement> _values;
        static string _path;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (_values == null || _path != FilePath)
                {
                    _path = FilePath;
                    _values = File.Exists(_path)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(_path))
                        : new Dictionary<string, JsonElement>();
                }
                return _values;
            }
        }
        internal static void Reset() { _values = null; _path = null; }

        static void Set(string key, object v) { Values[key] = JsonSerializer.SerializeToElement(v); }
        public static void SetInt(string key, int v) { Set(key, v); }
        public static void SetFloat(string key, float v) { Set(key, v); }
        public static void SetString(string key, string v) { Set(key, v); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int def)
        {
            JsonElement e;
            return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int i) ? i : def;
        }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float def)
        {
            JsonElement e;
            return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : def;
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string def)
        {
            JsonElement e;
            return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : def;
        }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get { return position; } }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319, Mouse0 = 323, Mouse1 = 324 }

    public static class Input
    {
        internal struct TouchEvent { public int finger; public TouchPhase phase; public Vector2 pos; }
        internal static readonly List<TouchEvent> TouchQueue = new List<TouchEvent>();
        internal static readonly List<KeyValuePair<KeyCode, bool>> KeyQueue = new List<KeyValuePair<KeyCode, bool>>();
        static readonly List<Touch> _touches = new List<Touch>();
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();
        static bool _mouseDown, _mouseHeld, _mouseUp;
        static Vector3 _mousePosition;

        public static bool multiTouchEnabled = true, simulateMouseWithTouches = true;
        public static bool touchSupported { get { return true; } }
        public static int touchCount { get { return _touches.Count; } }
        public static Touch[] touches { get { return _touches.ToArray(); } }
        public static Touch GetTouch(int i) { return _touches[i]; }
        public static Vector3 mousePosition { get { return _mousePosition; } }
        /// <summary>
        /// Only button 0 is ever pressed, and only by the first touch after sorting by fingerId,
        /// whereas Unity also reports the other mouse buttons and a real mouse.
        /// </summary>
        public static bool GetMouseButton(int b) { return b == 0 && _mouseHeld; }
        public static bool GetMouseButtonDown(int b) { return b == 0 && _mouseDown; }
        public static bool GetMouseButtonUp(int b) { return b == 0 && _mouseUp; }
        public static bool GetKey(KeyCode k) { return _held.Contains(k) || (k == KeyCode.Mouse0 && _mouseHeld); }
        public static bool GetKeyDown(KeyCode k) { return _down.Contains(k) || (k == KeyCode.Mouse0 && _mouseDown); }
        public static bool GetKeyUp(KeyCode k) { return _up.Contains(k) || (k == KeyCode.Mouse0 && _mouseUp); }
        public static bool anyKey { get { return _held.Count > 0 || _mouseHeld; } }
        public static bool anyKeyDown { get { return _down.Count > 0 || _mouseDown; } }
        public static void ResetInputAxes() { _held.Clear(); _down.Clear(); _up.Clear(); }

        internal static void Reset()
        {
            TouchQueue.Clear(); KeyQueue.Clear(); _touches.Clear(); _held.Clear(); _down.Clear(); _up.Clear();
            _mouseDown = _mouseHeld = _mouseUp = false; _mousePosition = Vector3.zero;
        }

        internal static void BeginFrame()
        {
            _touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < _touches.Count; i++) { var t = _touches[i]; t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; _touches[i] = t; }
            var seen = new HashSet<int>();
            for (int q = 0; q < TouchQueue.Count; q++)
            {
                var e = TouchQueue[q];
                if (!seen.Add(e.finger)) continue;
                TouchQueue.RemoveAt(q--);
                int i = _touches.FindIndex(t => t.fingerId == e.finger);
                if (e.phase == TouchPhase.Began)
                {
                    // A new touch always gets tapCount 1, unlike Unity, which counts quick
                    // repeated taps at the same spot.
                    if (i < 0) _touches.Add(new Touch { fingerId = e.finger, position = e.pos, phase = TouchPhase.Began, tapCount = 1, deltaTime = Time.deltaTime });
                }
                else if (i >= 0)
                {
                    var t = _touches[i];
                    t.deltaPosition = e.pos - t.position;
                    t.position = e.pos;
                    t.phase = e.phase;
                    t.deltaTime = Time.deltaTime;
                    _touches[i] = t;
                }
            }
            _touches.Sort((a, b) => a.fingerId.CompareTo(b.fingerId));
            _mouseDown = _mouseUp = false;
            if (_touches.Count > 0)
            {
                var t = _touches[0];
                _mousePosition = new Vector3(t.position.x, t.position.y, 0);
                _mouseDown = t.phase == TouchPhase.Began;
                _mouseUp = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
                _mouseHeld = !_mouseUp;
            }
            else _mouseHeld = false;
            var keys = new HashSet<KeyCode>();
            for (int q = 0; q < KeyQueue.Count; q++)
            {
                var k = KeyQueue[q];
                if (!keys.Add(k.Key)) continue;
                KeyQueue.RemoveAt(q--);
                if (k.Value) { _held.Add(k.Key); _down.Add(k.Key); }
                else { _held.Remove(k.Key); _up.Add(k.Key); }
            }
        }

        internal static void EndFrame() { _down.Clear(); _up.Clear(); _mouseDown = _mouseUp = false; }
    }

    public static class GUI
    {
        // a button is clicked when the first touch is released inside it (GUI coordinates: y from the top)
        public static bool Button(Rect position, string text)
        {
            if (!Input.GetMouseButtonUp(0)) return false;
            var m = Input.mousePosition;
            return position.Contains(new Vector2(m.x, Screen.height - m.y));
        }
        public static bool Button(Rect position, Texture image) { return Button(position, image != null ? image.name : ""); }
        /// <summary>
        /// These draw nothing, unlike Unity's immediate-mode GUI, which renders them during OnGUI.
        /// </summary>
        public static void Label(Rect position, string text) { }
        public static void Box(Rect position, string text) { }
    }
}
