/*
 * Inbox message kinds; Count is 8, one past LiveNotice.
 */
namespace ZenviRen.Protocol
{
	public enum InboxType
	{
		Duel,
		FriendPVP,
		PVPMatch,
		RankingPVPMatch,
		FriendRequest,
		Chat,
		Guild,
		LiveNotice,
		Count
	}
}
