/*
 * Hit effect kinds: none by default, basic, or missile explosion.
 */
namespace ZenviRen.DuelScene
{
	public enum HitEffectType
	{
		None,
		Basic,
		MissileExplosion
	}
}
