namespace ZenviRen.Data
{
	/// <summary>
	/// ToTarget holds 0, so a DestiationType that was never set reads as ToTarget.
	/// </summary>
	public enum DestiationType
	{
		ToTarget,
		ToOutOfScreen,
		/// <summary>
		/// 목표 대상 위치로 이동 (근접 전진이 쓰는 값).
		/// </summary>
		ToTargetSub
	}
}
