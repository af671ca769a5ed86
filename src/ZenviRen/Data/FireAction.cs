namespace ZenviRen.Data
{
	/// <summary>
	/// Floating holds 0, so a FireAction that was never set reads as Floating.
	/// </summary>
	public enum FireAction
	{
		Floating,
		Rebound,
		/// <summary>
		/// 대상 쪽이 아니라 위로 살짝 띄운다.
		/// </summary>
		Default
	}
}
