namespace ZenviRen.Sound
{
	/// <summary>
	/// None is last at 2, so a value that was never set reads as Single.
	/// </summary>
	public enum DrawSound
	{
		Single,
		Multiple,
		None,

		// The name the hand modules use for the sound of the later cards of a many-card draw.
		Group = Multiple,
	}
}
