// Stand-in for UnityEngine.Application: paths under UnityStandIn.Engine.DataRoot, platform, version, quit and log events.
using System;
using System.IO;
using UnityStandIn;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9,
        English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Hungarian = 18,
        Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26,
        Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34,
        Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41,
        Unknown = 42
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void LowMemoryCallback();

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event LowMemoryCallback lowMemory;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static event Action<bool> focusChanged;

        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isFocused { get; private set; } = true;
        public static bool isMobilePlatform => Engine.Platform == RuntimePlatform.Android || Engine.Platform == RuntimePlatform.IPhonePlayer;
        public static RuntimePlatform platform => Engine.Platform;
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "Company";
        public static string identifier { get; set; } = "com.company.game";
        public static string version { get; set; } = "1.0.0";
        public static string unityVersion => "2022.3.0f1";
        /// <summary>
        /// Defaults to a fixed language and can be set, whereas Unity reports the operating
        /// system's language and makes this property read-only.
        /// </summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Korean;
        /// <summary>
        /// A fixed, settable value; Unity reports the device's actual network state.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;

        private static string Dir(string sub)
        {
            string p = Path.GetFullPath(Path.Combine(Engine.DataRoot, sub));
            Directory.CreateDirectory(p);
            return p.Replace('\\', '/');
        }

        public static string persistentDataPath => Dir("Persistent");
        public static string temporaryCachePath => Dir("Cache");
        /// <summary>The player's data folder (".../Assets" in the editor); here a folder under DataRoot.</summary>
        public static string dataPath => Dir("Assets");
        public static string streamingAssetsPath => Engine.StreamingAssetsRoot != null ? Path.GetFullPath(Engine.StreamingAssetsRoot).Replace('\\', '/') : Dir("StreamingAssets");

        public static void Quit() => Quit(0);
        /// <summary>
        /// The exit code is ignored; the method only sets a flag for the engine loop, whereas Unity
        /// passes the code to the exiting process.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null)
                foreach (Func<bool> f in wantsToQuit.GetInvocationList())
                    if (!f()) return;
            Engine.QuitRequested = true;
        }

        public static void CancelQuit() { Engine.QuitRequested = false; }

        /// <summary>
        /// Only logs the URL; unlike Unity, it opens nothing.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        internal static void RaiseLog(string message, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(message, stackTrace, type);
        }
        internal static void RaiseLogThreaded(string message, string stackTrace, LogType type) => logMessageReceivedThreaded?.Invoke(message, stackTrace, type);
        internal static void RaiseLowMemory() => lowMemory?.Invoke();
        internal static void RaiseQuitting() => quitting?.Invoke();
        internal static void RaiseFocus(bool focus) { isFocused = focus; focusChanged?.Invoke(focus); }
    }
}
