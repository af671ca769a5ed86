using UnityEngine;

namespace ZenviRen.CommonTools
{
    /// <summary>
    /// Developer log output; sent to the Unity console (Debug).
    /// </summary>
    public static class DLogManager
    {
        public static void LogError(string message)
        {
            Debug.LogError(message);
        }
    }
}
