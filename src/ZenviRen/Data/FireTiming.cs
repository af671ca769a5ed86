namespace ZenviRen.Data
{
	/// <summary>
	/// OnStart holds 0, so a FireTiming that was never set reads as OnStart.
	/// </summary>
	public enum FireTiming
	{
		OnStart,
		OnEnd
	}
}
