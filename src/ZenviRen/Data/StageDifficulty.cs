namespace ZenviRen.Data
{
	/// <summary>
	/// Values rise with difficulty: Normal 0, Hard 1, VeryHard 2. Easy (the entry tier that
	/// unlock keys without a "Hard" suffix belong to) comes last, so the others keep their numbers.
	/// </summary>
	public enum StageDifficulty
	{
		Normal,
		Hard,
		VeryHard,
		Easy
	}
}
