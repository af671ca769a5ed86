/*
 * Main menu display states: show, mini or hide.
 */
namespace ZenviRen.UI.MainMenu
{
	public enum State
	{
		Show,
		Mini,
		Hide
	}
}
