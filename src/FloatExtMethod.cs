using DG.Tweening;
using IxmeZa;
using Melvezo;

/// <summary>
/// Shorthands on a float: a delay in seconds, or an easing input from 0 to 1.
/// </summary>
public static class FloatExtMethod
{
	/// <summary>
	/// Runs the action after this many seconds (DOVirtualEx.DelayedCallFix).
	/// </summary>
	public static Sequence DelayedCallFix(this float delay, TweenCallback action)
	{
		return DOVirtualEx.DelayedCallFix(delay, action);
	}

	/// <summary>
	/// The cubic-in curve of this 0..1 rate (Easing.CubicIn).
	/// </summary>
	public static float CubicIn(this float rate)
	{
		return Easing.CubicIn(rate);
	}
}
