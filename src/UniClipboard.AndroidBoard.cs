/*
 * Both text methods ask GetClipboardManager for the clipboard service anew on every call and
 * release each Java reference through using blocks, so nothing is kept between calls.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

/// <summary>
/// Backend using the Android ClipboardManager of the current activity. Off Android there is no
/// such service, so the engine's copy buffer is used instead.
/// </summary>
internal class AndroidBoard : IBoard
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetText(string str)
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			GUIUtility.systemCopyBuffer = str;
			return;
		}

		using (var clipboard = GetClipboardManager())
		using (var clipDataClass = new AndroidJavaClass("android.content.ClipData"))
		using (var clip = clipDataClass.CallStatic<AndroidJavaObject>("newPlainText", "simple text", str))
		{
			// setPrimaryClip replaces whatever the clipboard held before.
			clipboard.Call("setPrimaryClip", clip);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public string GetText()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return GUIUtility.systemCopyBuffer;
		}

		using (var clipboard = GetClipboardManager())
		using (var clip = clipboard.Call<AndroidJavaObject>("getPrimaryClip"))
		{
			// An empty clipboard gives no clip, so an empty string is returned instead of null.
			if (clip == null)
				return string.Empty;
			using (var item = clip.Call<AndroidJavaObject>("getItemAt", 0))
			{
				// Only the first item is read; text that comes back null also becomes an empty
				// string.
				return item.Call<string>("getText") ?? string.Empty;
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static AndroidJavaObject GetClipboardManager()
	{
		using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (var activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
		{
			// The activity wrapper is disposed here, but the returned service is owned and
			// disposed by the caller.
			return activity.Call<AndroidJavaObject>("getSystemService", "clipboard");
		}
	}
}
