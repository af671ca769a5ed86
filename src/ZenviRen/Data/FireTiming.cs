namespace ZenviRen.Data
{
	/// <summary>
	/// OnStart holds 0, so a FireTiming that was never set reads as OnStart.
	/// </summary>
	public enum FireTiming
	{
		OnStart,
		OnEnd,
		/// <summary>
		/// 전진이 끝나는 순간 함께 발사한다.
		/// </summary>
		SameTimeOnAdvanceEnd
	}
}
