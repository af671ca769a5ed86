/*
 * Projectile styles, numbered from Default at 0 to OnScreen at the end.
 */
namespace ZenviRen.Data
{
	public enum ProjectileType
	{
		Default,
		Beam,
		Missile,
		Firearm,
		Spiderweb,
		Knife,
		Bomb,
		EnergyPiece,
		OnScreen
	}
}
