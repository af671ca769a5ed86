/*
 * Friend list tabs: friends, received, sent and recommended.
 */
namespace ZenviRen.UI.Friend
{
	public enum FriendListType
	{
		Friend,
		Received,
		Send,
		Recommend
	}
}
