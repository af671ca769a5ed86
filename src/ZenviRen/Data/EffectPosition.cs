/*
 * Names the anchor an effect is placed at, such as billboard, character center, figure or its
 * image, slot transform, world position, and leader or battleline-leader spots.
 */
namespace ZenviRen.Data
{
	public enum EffectPosition
	{
		Billboard,
		CharacterCenter,
		Figure,
		FigureImage,
		SlotTransform,
		WorldPosition,
		SlotBack,
		LeaderFigure,
		LeaderFigureImage,
		LeaderBillboard,
		SlotWorldPosition,
		BattlelineLeaderImage,
		BattlelineLeaderAnchor,
		BattlelineLeaderRearEffect
	}
}
