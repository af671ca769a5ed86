namespace ZenviRen
{
    /// <summary>
    /// 친선전 : 거절
    /// </summary>
    internal class FriendPVPRejectedMessage : DuelMessage
    {
        /// <summary>
        /// Only the rejecting user's id is required; the name and reason are filled in separately.
        /// </summary>
        public FriendPVPRejectedMessage(long userId)
        {
            UserId = userId;
        }

        public long UserId { get; internal set; }
        public string UserName { get; internal set; }

        /// <summary>
        /// 다른 방으로 매칭 시도
        /// </summary>
        public string Reason { get; internal set; }
    }
}
