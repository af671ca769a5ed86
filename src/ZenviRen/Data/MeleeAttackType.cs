/*
 * Melee attack styles, with Default first and then sword, kick, stick, claw and bite.
 */
namespace ZenviRen.Data
{
	public enum MeleeAttackType
	{
		Default,
		Sword,
		Kick,
		Stick,
		Claw,
		Bite
	}
}
