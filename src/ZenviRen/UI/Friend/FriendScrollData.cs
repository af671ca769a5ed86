/*
 * Holds one friend list row: its tab, cached user data, online status and friend type.
 */
namespace ZenviRen.UI.Friend
{
    using ZenviRen.Protocol;
    
    public class FriendScrollData : IScrollItemData
    {
        public FriendListType FriendTab;

        public UserCacheItem UserCache;

        public OnlineFriend OnlineFriend;

        public FriendType FriendType;
    }
}
