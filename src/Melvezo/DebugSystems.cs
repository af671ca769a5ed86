/*
 * Gives each thread an identity and provides a static logging front end. ThreadInfo keeps one
 * record per thread in a named thread-local data slot. A thread calls Initialize once to store its
 * type and name. After that, Current, GetThreadType, IsMain and GetName read that record, and
 * threads that never called Initialize get Unknown or an empty string. DebugSystem turns each Log,
 * LogWarning, LogError and LogCritical overload into one GameSystem.Logger.Log call tagged with
 * LogSource.DebugSystem, the level and a channel, and formats the message with string.Format only
 * when arguments are supplied.
 */
using System;
using System.Threading;
using UnityEngine;

namespace Melvezo {
public class ThreadInfo
{
	public string Name;

	public ThreadType ThreadType = ThreadType.Unknown;

	/// <summary>
	/// Every thread shares the slot by name, but Thread.GetData and SetData keep a separate value
	/// per thread, so each thread sees only the ThreadInfo it stored itself.
	/// </summary>
	private static LocalDataStoreSlot slot = Thread.GetNamedDataSlot("ThreadInfo");

	#region Static operations

	public static ThreadInfo Current
	{
		// Returns null until Initialize has run on the calling thread.
		get { return Thread.GetData(slot) as ThreadInfo; }
	}

	/// <summary>
	/// Returns true only on the first call for the calling thread; after that, the stored type and
	/// name are never replaced.
	/// </summary>
	public static bool Initialize(ThreadType type, string name = null)
	{
		var threadInfo = Thread.GetData(slot) as ThreadInfo;
		if (threadInfo == null)
		{
			threadInfo = new ThreadInfo();
			threadInfo.ThreadType = type;
			threadInfo.Name = name;
			Thread.SetData(slot, threadInfo);
			return true;
		}

		// A repeat call with the same type and name is accepted without a message. Strings compare
		// by value, so two null names also match. A call that differs keeps the old record and
		// reports through UnityEngine's Debug, not DebugSystem.
		if (threadInfo.ThreadType != type || threadInfo.Name != name)
		{
			Debug.LogError("ThreadInfo.Initialize(): Can't change thread type.");
		}

		return false;
	}

	public static ThreadType GetThreadType()
	{
		var info = Current;
		return info != null ? info.ThreadType : ThreadType.Unknown;
	}

	public static bool IsMain()
	{
		return GetThreadType() == ThreadType.Main;
	}

	public static string GetName()
	{
		var info = Current;
		// A thread that was never initialized reports an empty name, while a thread initialized
		// without a name reports null.
		return info != null ? info.Name : string.Empty;
	}

	public static int GetId()
	{
		// Comes directly from the runtime and works whether or not Initialize was called.
		return Thread.CurrentThread.ManagedThreadId;
	}

	#endregion
}

public class CrashScreen
{
    #region Public operations

    public static void Print(string text)
    {
    }

    #endregion
}

public class DebugSystem
{
    #region Public operations

	/// <summary>
	/// Overloads without a channel pass Null.Value in its place. Overloads without arguments send
	/// the text unchanged, so braces in it are never parsed as placeholders.
	/// </summary>
	public static void Log(string log) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Info, Null.Value, log);
	}

	/// <summary>
	/// The one- and two-argument forms call string.Format without building an object array. If a
	/// placeholder index is beyond the supplied arguments, string.Format throws a FormatException
	/// before anything is logged.
	/// </summary>
	public static void Log(string log, object p1) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Info, Null.Value, string.Format(log, p1));
	}

	public static void Log(string log, object p1, object p2) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Info, Null.Value, string.Format(log, p1, p2));
	}

	public static void Log(string log, params object[] p) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Info, Null.Value, string.Format(log, p));
	}

	public static void Log(object channel, string log) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Info, channel, log);
	}

	public static void Log(object channel, string log, object p1) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Info, channel, string.Format(log, p1));
	}

	public static void Log(object channel, string log, object p1, object p2) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Info, channel, string.Format(log, p1, p2));
	}

	public static void Log(object channel, string log, params object[] p) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Info, channel, string.Format(log, p));
	}

	public static void LogWarning(string log) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Warning, Null.Value, log);
	}

	public static void LogWarning(string log, object p1) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Warning, Null.Value, string.Format(log, p1));
	}

	public static void LogWarning(string log, object p1, object p2) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Warning, Null.Value, string.Format(log, p1, p2));
	}

	public static void LogWarning(string log, params object[] p) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Warning, Null.Value, string.Format(log, p));
	}

	public static void LogWarning(object channel, string log) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Warning, channel, log);
	}

	public static void LogWarning(object channel, string log, object p1) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Warning, channel, string.Format(log, p1));
	}

	public static void LogWarning(object channel, string log, object p1, object p2) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Warning, channel, string.Format(log, p1, p2));
	}

	public static void LogWarning(object channel, string log, params object[] p) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Warning, channel, string.Format(log, p));
	}

	/// <summary>
	/// LogError has no one- or two-argument forms, so such calls bind to the params overload.
	/// </summary>
	public static void LogError(string log) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Error, Null.Value, log);
	}

	public static void LogError(string log, params object[] p) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Error, Null.Value, string.Format(log, p));
	}

	public static void LogError(object channel, string log) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Error, channel, log);
	}

	public static void LogError(object channel, string log, params object[] p) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Error, channel, string.Format(log, p));
	}

	public static void LogCritical(string log) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Critical, Null.Value, log);
	}

	public static void LogCritical(string log, object p1) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Critical, Null.Value, string.Format(log, p1));
	}

	public static void LogCritical(string log, object p1, object p2) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Critical, Null.Value, string.Format(log, p1, p2));
	}

	public static void LogCritical(string log, params object[] p) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Critical, Null.Value, string.Format(log, p));
	}

	public static void LogCritical(object channel, string log) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Critical, channel, log);
	}

	public static void LogCritical(object channel, string log, object p1) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Critical, channel, string.Format(log, p1));
	}

	public static void LogCritical(object channel, string log, object p1, object p2) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Critical, channel, string.Format(log, p1, p2));
	}

	public static void LogCritical(object channel, string log, params object[] p) {
	    GameSystem.Logger.Log(LogSource.DebugSystem, LogLevel.Critical, channel, string.Format(log, p));
	}

    /// <summary>
    /// Exceptions are passed to the logger with no level argument, and with Null.Value as the
    /// channel when none is given.
    /// </summary>
    public static void LogException(Exception e)
    {
	    GameSystem.Logger.Log(LogSource.DebugSystem, Null.Value, e);
    }

    public static void LogException(object channel, Exception e)
    {
      GameSystem.Logger.Log(LogSource.DebugSystem, channel, e);
    }

    public static void CrashScreenText(string text)
	{
		CrashScreen.Print(text);
	}

    #endregion
}
}
