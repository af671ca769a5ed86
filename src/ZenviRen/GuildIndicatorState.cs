/*
 * Guild indicator states, ending with Max, which equals 5, one past CardRequestable.
 */
namespace ZenviRen
{
	public enum GuildIndicatorState
	{
		Join,
		JoinRequest,
		DonateCard,
		Chat,
		CardRequestable,
		Max
	}
}
