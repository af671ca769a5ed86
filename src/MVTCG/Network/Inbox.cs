/*
 * Routes each inbox message from the server to the game system. Its type picks which message class
 * parses the raw payload, and the parsed result goes to Melvezo.GameSystem.Dispatch.
 */
using ZenviRen.Protocol;

namespace MVTCG.Network
{
	internal static class Inbox
	{
		public static void Dispatch(InboxMsg msg)
		{
			// There is no default case, so any type not listed here is dropped without a log. Chat
			// payloads parse as guild chat messages.
			switch (msg.type) {
			case InboxType.LiveNotice:
				Melvezo.GameSystem.Dispatch(ZenviRen.LiveNoticeMessage.Parse(msg.msg));
				break;
			case InboxType.PVPMatch:
				Melvezo.GameSystem.Dispatch(ZenviRen.PVPMatchMessage.Parse(msg.msg));
				break;
			case InboxType.RankingPVPMatch:
				Melvezo.GameSystem.Dispatch(ZenviRen.RankingPVPMatchMessage.Parse(msg.msg));
				break;
			case InboxType.FriendPVP:
				Melvezo.GameSystem.Dispatch(ZenviRen.FriendPVPMessage.Parse(msg.msg));
				break;
			case InboxType.Duel:
				Melvezo.GameSystem.Dispatch(ZenviRen.DuelMessage.Parse(msg.msg));
				break;
			case InboxType.FriendRequest:
				Melvezo.GameSystem.Dispatch(ZenviRen.FriendMessage.Parse(msg.msg));
				break;
			case InboxType.Guild:
				Melvezo.GameSystem.Dispatch(ZenviRen.GuildMessage.Parse(msg.msg));
				break;
			case InboxType.Chat:
				Melvezo.GameSystem.Dispatch(ZenviRen.GuildChatMessage.Parse(msg.msg));
				break;
			}
		}
	}
}
