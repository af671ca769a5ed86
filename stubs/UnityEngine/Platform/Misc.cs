// Stand-in for small platform APIs: GUI (immediate mode, draws nothing), clipboard, keyboard, screenshots, profiler, analytics, Android/iOS bridges.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIContent
    {
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public string text { get; set; } = "";
        public Texture image { get; set; }
        public string tooltip { get; set; } = "";
        public static GUIContent none => new GUIContent("");
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }

    public sealed class Event
    {
        public static Event current { get; set; }
        public EventType type { get; set; } = EventType.Layout;
        public Vector2 mousePosition { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public int button { get; set; }
        public void Use() { type = EventType.Used; }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static int depth { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, GUIContent content) { }
        /// <summary>
        /// Always false, because no click can reach it.
        /// </summary>
        public static bool Button(Rect position, string text) => false;
        public static void Box(Rect position, string text) { }
        public static void DrawTexture(Rect position, Texture image) { }
        /// <summary>Runs the window function once (layout pass), as an immediate-mode window would.</summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { func?.Invoke(id); return clientRect; }
        public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content) { func?.Invoke(id); return clientRect; }
        public static void DragWindow() { }
        public static void DragWindow(Rect position) { }
    }

    public static class GUIUtility
    {
        private static string s_Clipboard = "";
        /// <summary>
        /// Holds an in-process string instead of reading or writing the operating system clipboard
        /// as Unity does; setting it to null stores "".
        /// </summary>
        public static string systemCopyBuffer { get => s_Clipboard; set => s_Clipboard = value ?? ""; }
    }


    public class TouchScreenKeyboard
    {
        public enum Status { Visible = 0, Done = 1, Canceled = 2, LostFocus = 3 }
        public static bool isSupported => false;
        public static bool visible => false;
        public static Rect area => new Rect(0f, 0f, 0f, 0f);
        public string text { get; set; } = "";
        public bool active { get; set; }
        public Status status => Status.Done;
    }

    public static class ScreenCapture
    {
        /// <summary>Nothing is rendered: the capture is a screen-sized clear image.</summary>
        public static Texture2D CaptureScreenshotAsTexture() => CaptureScreenshotAsTexture(1);
        public static Texture2D CaptureScreenshotAsTexture(int superSize)
        {
            int s = Math.Max(1, superSize);
            var tex = new Texture2D(Screen.width * s, Screen.height * s, TextureFormat.RGBA32, false) { name = "Screenshot" };
            tex.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);
            return tex;
        }
        public static void CaptureScreenshot(string filename) => CaptureScreenshot(filename, 1);
        /// <summary>
        /// Unlike Unity, it writes the file immediately rather than at the end of the frame. A
        /// relative name goes under persistentDataPath on every platform, and any exception is
        /// logged instead of being thrown.
        /// </summary>
        public static void CaptureScreenshot(string filename, int superSize)
        {
            try
            {
                string path = System.IO.Path.IsPathRooted(filename) ? filename : System.IO.Path.Combine(Application.persistentDataPath, filename);
                System.IO.File.WriteAllBytes(path, CaptureScreenshotAsTexture(superSize).EncodeToPNG());
            }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    /// <summary>Java bridge: there is no Java VM off Android, so using it fails as it does off-device in Unity.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { throw new UnityException("AndroidJavaObject: no Java VM on this platform (" + className + ")"); }
        protected AndroidJavaObject() { }
        public void Call(string methodName, params object[] args) => throw new UnityException("AndroidJavaObject: no Java VM on this platform");
        public T Call<T>(string methodName, params object[] args) => throw new UnityException("AndroidJavaObject: no Java VM on this platform");
        public void CallStatic(string methodName, params object[] args) => throw new UnityException("AndroidJavaObject: no Java VM on this platform");
        public T CallStatic<T>(string methodName, params object[] args) => throw new UnityException("AndroidJavaObject: no Java VM on this platform");
        public T Get<T>(string fieldName) => throw new UnityException("AndroidJavaObject: no Java VM on this platform");
        public void Set<T>(string fieldName, T val) => throw new UnityException("AndroidJavaObject: no Java VM on this platform");
        public T GetStatic<T>(string fieldName) => throw new UnityException("AndroidJavaObject: no Java VM on this platform");
        public void SetStatic<T>(string fieldName, T val) => throw new UnityException("AndroidJavaObject: no Java VM on this platform");
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { throw new UnityException("AndroidJavaClass: no Java VM on this platform (" + className + ")"); }
    }

    /// <summary>Work handed to the Java side to run (e.g. on the Android UI thread).</summary>
    public delegate void AndroidJavaRunnable();


    /// <summary>The legacy networking API: only the local player's address, which is this machine's loopback.</summary>
    public static class Network
    {
        public static NetworkPlayer player => new NetworkPlayer { ipAddress = "127.0.0.1" };
    }

    public struct NetworkPlayer
    {
        public string ipAddress;
    }
}

namespace UnityEngine.iOS
{

    public static class Device
    {
        public static void SetNoBackupFlag(string path) { }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static bool enabled { get; set; }
        /// <summary>
        /// Reports the managed GC heap through GC.GetTotalMemory, not the native memory that
        /// Unity's allocator tracks.
        /// </summary>
        public static long GetTotalAllocatedMemoryLong() => GC.GetTotalMemory(false);
        /// <summary>
        /// Returns the GC heap size rather than Unity's reserved native memory.
        /// </summary>
        public static long GetTotalReservedMemoryLong() => GC.GetGCMemoryInfo().HeapSizeBytes;
        public static long GetMonoUsedSizeLong() => GC.GetTotalMemory(false);
        public static void BeginSample(string name) { }
        public static void BeginSample(string name, Object targetObject) { }
    }
}

namespace UnityEngine.Analytics
{
    public enum Gender { Male = 0, Female = 1, Unknown = 2 }
    public enum AnalyticsResult { Ok = 0, NotInitialized = 1, AnalyticsDisabled = 2, TooManyItems = 3, SizeLimitReached = 4, TooManyRequests = 5, InvalidData = 6, UnsupportedPlatform = 7 }

    /// <summary>Analytics stand-in: events are kept in memory (no service), Flush empties them.</summary>
    public static class Analytics
    {
        private static readonly List<(string name, object data)> s_Events = new List<(string, object)>();
        public static bool enabled { get; set; } = true;
        public static string UserId { get; private set; }
        public static Gender UserGender { get; private set; } = Gender.Unknown;
        public static IReadOnlyList<(string name, object data)> EventsStandIn => s_Events;

        public static AnalyticsResult SetUserId(string userId) { UserId = userId; return AnalyticsResult.Ok; }
        public static AnalyticsResult SetUserGender(Gender gender) { UserGender = gender; return AnalyticsResult.Ok; }
        public static AnalyticsResult CustomEvent(string customEventName) { s_Events.Add((customEventName, null)); return AnalyticsResult.Ok; }
        public static AnalyticsResult CustomEvent(string customEventName, Vector3 position) { s_Events.Add((customEventName, position)); return AnalyticsResult.Ok; }
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) { s_Events.Add((customEventName, eventData)); return AnalyticsResult.Ok; }
        public static AnalyticsResult FlushEvents() { s_Events.Clear(); return AnalyticsResult.Ok; }
    }
}
