/*
 * Defines three method attributes, DevCommand, KeyBind and ClickBind, which only carry data, plus
 * a module with two built-in dev commands. TakeScreenshot writes a uniquely named PNG into a
 * Screenshots folder. Outside the editor it also starts TransferChore, which waits for that file
 * to exist and then sends its bytes in a DevCommandManager.SaveFileCall. PrintBuildInfo logs three
 * build values read from GameSystem.Config.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Melvezo {
#region ------------ DevCommand

/// <summary>
/// MeansImplicitUse tells JetBrains code analysis that marked methods count as used even with no
/// visible callers.
/// </summary>
[MeansImplicitUse(ImplicitUseKindFlags.Access)]
[AttributeUsage(AttributeTargets.Method)]
public class DevCommandAttribute : Attribute
{
	public string Group;
	public string FriendlyName;
	/// <summary>
	/// Stays false with either constructor unless set by name.
	/// </summary>
	public bool Public = false;

	public DevCommandAttribute()
	{
	}

	public DevCommandAttribute(string group)
	{
		Group = group;
	}
}

///-------------------------------------------------------------------
///-------------------------------------------------------------------

public class BuiltInDevCommandModule : Module
{
	#region ------------ Commands

	[DevCommand(Group = "Built-in")]
	void TakeScreenshot()
	{
		string filepath;

		switch (Application.platform)
		{
			// Only the two editor platforms save under the project path; every other platform uses
			// the storage path and also transfers the file.
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.WindowsEditor:
				var path = UnityPath.ProjectPathBase;
				path = UnityPath.PlatformCombine(path, "Screenshots");
				PathEx.AssureDirectory(path);

				filepath = PathEx.AssureUniqueFilePath(path, "Scr", ".png");
				ScreenCapture.CaptureScreenshot(filepath);
				break;

			default:
				path = UnityPath.StoragePathBase;
				path = UnityPath.PlatformCombine(path, "Screenshots");
				PathEx.AssureDirectory(path);

				filepath = PathEx.AssureUniqueFilePath(path, "Scr", ".png");
				ScreenCapture.CaptureScreenshot(filepath);
				// ScreenCapture.CaptureScreenshot writes the file after this call returns, so the
				// transfer runs as a chore that waits for the file.
				Chore.Execute(TransferChore, filepath);
				break;
		}

		Debug.Log("Screenshot taken: " + filepath);
	}

	[DevCommand(Group = "Built-in")]
	void PrintBuildInfo() {
		string host = GameSystem.Config["BuildHost"];
		string hostId = GameSystem.Config["BuildHostId"];

		var time = GameSystem.Config["BuildTimestamp"];
		Debug.Log("BuildEnv: " + host + " / " + hostId + " / " + time);
	}

	#endregion

	#region ------------ Chores

	IEnumerator TransferChore(string path)
	{
		for (; ; ) {
			// Checks every 0.1 seconds; if the file never appears, the loop keeps waiting with no
			// limit.
			if (File.Exists(path)) {
				var call = new DevCommandManager.SaveFileCall();
				call.Category = "Screenshot";
				call.Filename = Path.GetFileName(path);

				// Sends only the file name, without its directory, together with the whole file
				// contents.
				call.Data = File.ReadAllBytes(path);
				call.Dispatch();

				Debug.Log("Screenshot transfered: " + call.Filename);
				break;
			}

			yield return WaitFor.Seconds(0.1f);
		}
	}

	#endregion
}


///-------------------------------------------------------------------
///-------------------------------------------------------------------

#endregion

#region ------------ KeyBind

[MeansImplicitUse(ImplicitUseKindFlags.Access)]
[AttributeUsage(AttributeTargets.Method)]
public class KeyBindAttribute : Attribute
{
	public KeyCode Key { get; private set; }

	/// <summary>
	/// With no key given, Key keeps KeyCode's default value, KeyCode.None.
	/// </summary>
	public KeyBindAttribute()
	{
	}

	public KeyBindAttribute(KeyCode key)
	{
		Key = key;
	}
}

///-------------------------------------------------------------------
///-------------------------------------------------------------------

#endregion

#region ------------ ClickBind

[MeansImplicitUse(ImplicitUseKindFlags.Access)]
[AttributeUsage(AttributeTargets.Method)]
public class ClickBindAttribute : Attribute
{
	public string Name { get; private set; }

	public ClickBindAttribute(string name)
	{
		Name = name;
	}
}

///-------------------------------------------------------------------
///-------------------------------------------------------------------

#endregion
}
