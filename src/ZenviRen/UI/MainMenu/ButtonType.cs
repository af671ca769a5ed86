/*
 * Main menu buttons: mission, battle, deck editor, community and shop.
 */
namespace ZenviRen.UI.MainMenu
{
	public enum ButtonType
	{
		Mission,
		Battle,
		DeckEditor,
		Community,
		Shop
	}
}
