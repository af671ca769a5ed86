/*
 * Which attack an interrupt belongs to: first, second or last.
 */
namespace ZenviRen.DuelScene
{
	public enum InterruptTiming
	{
		FirstAttack,
		SecondAttack,
		LastAttack
	}
}
