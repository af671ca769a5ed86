// Stand-in for UnityEngine.Screen / SystemInfo / SleepTimeout / Handheld-like device facts: a plain virtual device (720x1280 portrait).
using System;

namespace UnityEngine
{
    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }
    public enum NPOTSupport { None = 0, Restricted = 1, Full = 2 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 720;
        public static int height { get; private set; } = 1280;
        public static float dpi { get; set; } = 320f;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };

        /// <summary>
        /// Here the new size shows in width and height at once, unlike Unity, where a resolution
        /// change takes effect only when the current frame ends; a width or height of zero or less
        /// keeps the old value instead of being applied.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width > 0) Screen.width = width;
            if (height > 0) Screen.height = height;
            fullScreen = fullscreen;
        }
        /// <summary>
        /// The preferred refresh rate is ignored in this stub, and currentResolution always reports
        /// 60 Hz.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) => SetResolution(width, height, fullscreen);
    }

    public static class SystemInfo
    {
        private static string s_Id;

        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static int processorCount => Environment.ProcessorCount;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string deviceModel => "StandIn Device";
        public static string deviceName => Environment.MachineName;
        public static DeviceType deviceType => DeviceType.Desktop;
        /// <summary>Stable for this data folder: made once and kept in DataRoot.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_Id != null) return s_Id;
                string file = System.IO.Path.Combine(UnityStandIn.Engine.DataRoot, "device-id.txt");
                // If reading or writing the file throws, a fresh GUID is kept for this process
                // only, so the identifier can then differ on the next run; Unity derives it from
                // the device instead.
                try
                {
                    if (System.IO.File.Exists(file)) s_Id = System.IO.File.ReadAllText(file).Trim();
                    if (string.IsNullOrEmpty(s_Id))
                    {
                        s_Id = Guid.NewGuid().ToString("N");
                        System.IO.Directory.CreateDirectory(UnityStandIn.Engine.DataRoot);
                        System.IO.File.WriteAllText(file, s_Id);
                    }
                }
                catch { s_Id ??= Guid.NewGuid().ToString("N"); }
                return s_Id;
            }
        }
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
        public static NPOTSupport npotSupport => NPOTSupport.Full;
        public static bool supports3DTextures => true;
        public static bool supportsGyroscope => false;
    }

}
