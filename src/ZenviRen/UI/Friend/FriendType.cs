/*
 * A friend entry is either a user or an AI.
 */
namespace ZenviRen.UI.Friend
{
	public enum FriendType
	{
		User,
		Ai
	}
}
