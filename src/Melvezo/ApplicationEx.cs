using UnityEngine;
using UnityEngine.Rendering;

namespace Melvezo
{
    /// <summary>
    /// How the application runs: in the editor without playing, or without graphics (a server or
    /// batch run).
    /// </summary>
    public static class ApplicationEx
    {
        /// <summary>
        /// In the editor and not in play mode (ExecuteInEditMode components).
        /// </summary>
        public static bool IsEditingMode
        {
            get { return Application.isEditor && !Application.isPlaying; }
        }

        /// <summary>
        /// No graphics device: batch mode or a dedicated server.
        /// </summary>
        public static bool IsHeadless
        {
            get { return SystemInfo.graphicsDeviceType == GraphicsDeviceType.Null; }
        }
    }
}
