namespace ZenviRen.Data
{
	/// <summary>
	/// Values rise with difficulty: Normal 0, Hard 1, VeryHard 2.
	/// </summary>
	public enum StageDifficulty
	{
		Normal,
		Hard,
		VeryHard
	}
}
