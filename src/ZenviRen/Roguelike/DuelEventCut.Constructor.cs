/*
 * Builds a duel cut: the type goes to the base class, the stage data into StageData.
 */
namespace ZenviRen.Roguelike
{
	public partial class DuelEventCut
	{
		public DuelEventCut(RoguelikeEventType type, ZenviRen.Data.RoguelikeStageData stageData) : base(type)
		{
			StageData = stageData;
		}
	}
}
