// Stand-in for UnityEngine.Application, Screen, SystemInfo, Input: the host's settings (desktop, not mobile, not editor).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Spanish = 34, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static bool HasLogListeners => logMessageReceived != null;
        internal static void RaiseLog(string condition, string stack, LogType type)
        {
            logMessageReceived?.Invoke(condition, stack, type);
        }

        static string s_Persistent;
        public static string persistentDataPath
        {
            get
            {
                if (s_Persistent == null)
                {
                    string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "unity-persistent");
                    Directory.CreateDirectory(p);
                    s_Persistent = p;
                }
                return s_Persistent;
            }
        }
        public static string temporaryCachePath { get { string p = Path.Combine(Path.GetTempPath(), "unity-cache"); Directory.CreateDirectory(p); return p; } }
        public static string dataPath => Path.GetDirectoryName(EngineLoop.ResourcesRoot ?? AppContext.BaseDirectory);
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isMobilePlatform => false;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static string version { get; set; } = "1.0.0";
        public static string identifier { get; set; } = "com.game.client";
        public static string bundleIdentifier => identifier;
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "Company";
        public static string unityVersion => "2017.4.0f1";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        public static event Action quitting;
        static bool s_Quitting;
        public static void Quit() { Quit(0); }
        public static void Quit(int exitCode)
        {
            if (s_Quitting) return;
            s_Quitting = true;
            Debug.Log("Application.Quit(" + exitCode + ")");
            quitting?.Invoke();
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 96f;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Environment.MachineName + "-" + Environment.UserName;
        public static string deviceModel => "PC";
        public static string deviceName => Environment.MachineName;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int systemMemorySize => 8192;
    }

    // No keyboard or pointer here: nothing is ever pressed (UI clicks go through the EventSystem stand-in).
    public static class Input
    {
        public static Vector3 mousePosition => Vector3.zero;
        static KeyCode s_Pressed;
        static int s_PressedFrame = -1;
        public static bool GetKeyDown(KeyCode key) => key == s_Pressed && Time.frameCount == s_PressedFrame;
        public static bool GetKey(KeyCode key) => GetKeyDown(key);
        // For the host (not Unity API): the key is held down during the next frame.
        public static void Press(KeyCode key) { s_Pressed = key; s_PressedFrame = Time.frameCount + 1; }
    }
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32 }
}
