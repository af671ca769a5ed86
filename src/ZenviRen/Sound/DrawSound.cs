namespace ZenviRen.Sound
{
	/// <summary>
	/// None is last at 2, so a value that was never set reads as Single.
	/// </summary>
	public enum DrawSound
	{
		Single,
		Multiple,
		None
	}
}
