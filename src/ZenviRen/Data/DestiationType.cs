namespace ZenviRen.Data
{
	/// <summary>
	/// ToTarget holds 0, so a DestiationType that was never set reads as ToTarget.
	/// </summary>
	public enum DestiationType
	{
		ToTarget,
		ToOutOfScreen
	}
}
