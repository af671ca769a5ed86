/*
 * Battlefield ground effects: none, flame or frozen; None is the default.
 */
namespace ZenviRen.DuelScene
{
	internal enum BattlefieldEffectType
	{
		None,
		FlameGround,
		FrozenGround
	}
}
