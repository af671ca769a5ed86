/*
 * Guild chat row kinds: chat, own chat, notice and card request.
 */
namespace ZenviRen.UI.Guild
{
	public enum ChatType
	{
		Chat,
		Chat_Me,
		Notice,
		Request_Card
	}
}
