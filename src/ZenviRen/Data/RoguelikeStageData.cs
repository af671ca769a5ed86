namespace ZenviRen.Data
{
	/// <summary>
	/// Adds no members of its own to StageDataBase and serves as the roguelike stage record type.
	/// </summary>
	public class RoguelikeStageData : StageDataBase
	{
	}
}
