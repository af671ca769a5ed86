/*
 * Declares the friend UI module's injected dependencies, its shared tab state and the message
 * types that make up its interface. Inbound requests name a tab, a friend by name or a user by ID.
 * Results go back out as FriendList, FindedFriendList and the completion and indicator messages.
 */
namespace ZenviRen.UI.Friend
{
    public partial class FriendUIModule : global::Melvezo.Module
    {
        /// <summary>
        /// Injected dependencies are used without null checks, except playerPrefsModule, which the
        /// practice and AI-row code test first.
        /// </summary>
        [global::Melvezo.Injection] private FriendModule friendModule;

        [global::Melvezo.Injection] private DuelRequestModule duelRequestModule;

        [global::Melvezo.Injection] private global::ZenviRen.ReddotIndicator.ReddotIndicatorModule indicatorModule;
        [global::Melvezo.Injection] private DeckModule deckModule;

        [global::Melvezo.Injection] private PlayerPrefsModule playerPrefsModule;

        [global::Melvezo.Injection] private global::ZenviRen.UserLevelDataModule levelDataModule;

        /// <summary>
        /// Shared by every handler and async callback, and set only by RequestFriendList.
        /// </summary>
        private FriendListType recentlyType;

        /// <summary>
        /// Passed to PullRecommendFriendList on each recommend sync.
        /// </summary>
        private int recommendCount = 10;

        #region Messages

        public class RequestFriendList : global::Melvezo.MessageBase
        {
            public FriendListType FriendListType;
        }

        /// <summary>
        /// The outgoing result: CurrentType is the stored tab at the time the rows were built,
        /// which need not be the tab that started the sync.
        /// </summary>
        public class FriendList : global::Melvezo.MessageBase
        {
            public FriendListType CurrentType;
            public global::System.Collections.Generic.List<FriendScrollData> FriendScrollDataList;
        }

        /// <summary>
        /// Dispatched after each successful send, cancel, accept, reject and delete to re-sync the
        /// stored tab.
        /// </summary>
        public class RefreshList : global::Melvezo.MessageBase
        {
        }

        public class RequestSearchFriend : global::Melvezo.MessageBase
        {
            public string FriendName;
        }

        public class FindedFriendList : global::Melvezo.MessageBase
        {
            public global::System.Collections.Generic.List<global::ZenviRen.Protocol.UserCacheItem> UserCacheList;
        }

        public class SendFriendRequest : global::Melvezo.MessageBase
        {
            public string FriendName;
        }

        public class SendFriendRequestComplete : global::Melvezo.MessageBase
        {
        }

        public class CancelFriendRequest : global::Melvezo.MessageBase
        {
            public string FriendName;
        }

        public class AcceptFriendRequest : global::Melvezo.MessageBase
        {
            public string FriendName;
        }

        public class RejectFriendRequest : global::Melvezo.MessageBase
        {
            public string FriendName;
        }

        public class DeleteFriendRequest : global::Melvezo.MessageBase
        {
            public string FriendName;
        }

        public class FriendDuelRequest : global::Melvezo.MessageBase
        {
            public long UserID;
        }

        public class AiDuelRequest : global::Melvezo.MessageBase
        {
        }

        /// <summary>
        /// Dispatched after each successful sync of the friend, received or sent tab.
        /// </summary>
        public class UpdateFriendReddotIndicaotr : global::Melvezo.MessageBase
        {
        }

        #endregion
    }
}
