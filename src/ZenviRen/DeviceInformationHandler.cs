/*
 * Queries the Android activity for available storage, available memory and total memory in bytes.
 * Each method looks up UnityPlayer.currentActivity anew and casts the Java long result to ulong.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ZenviRen
{
    public class DeviceInformationHandler : MonoBehaviour
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ulong GetAvailableStorageByteSize(bool isExternal)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            // isExternal is passed unchanged to the native method, which chooses the storage to
            // measure.
            var bytes = jo.Call<long>("CallNativeGetAvailableStorageByteSize", isExternal);
            return (ulong) bytes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ulong GetAvailableMemoryByteSize()
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            // Same lookup-and-cast pattern as the storage query, with no arguments.
            var bytes = jo.Call<long>("CallNativeGetAvailableMemoryByteSize");
            return (ulong) bytes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ulong GetTotalMemoryByteSize()
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            var bytes = jo.Call<long>("CallNativeGetTotalMemoryByteSize");
            return (ulong) bytes;
        }
    }
}
