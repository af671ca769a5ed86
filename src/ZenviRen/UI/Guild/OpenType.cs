/*
 * Guild entry modes: public, private or invite only.
 */
namespace ZenviRen.UI.Guild
{
	public enum OpenType
	{
		Public,
		Private,
		InviteOnly
	}
}
