namespace ZenviRen.Data
{
	/// <summary>
	/// Floating holds 0, so a FireAction that was never set reads as Floating.
	/// </summary>
	public enum FireAction
	{
		Floating,
		Rebound
	}
}
