using ZenviRen.Protocol;

namespace ZenviRen
{
    /// <summary>
    /// 나에게 초대가 들어옴
    /// </summary>
    internal class FriendPVPInvitedMessage : DuelMessage
    {
        /// <summary>
        /// From the push ["invited", id, name, portraitId, duelRank].
        /// </summary>
        public FriendPVPInvitedMessage(Newtonsoft.Json.Linq.JArray arr)
        {
            Id = arr[1].ToObject<long>();
            Name = arr[2].ToObject<string>();
            PortraitId = arr[3].ToObject<int>();
            DuelRank = arr[4].ToObject<int>();
        }

        /// <summary>
        /// 플레이어 ID
        /// </summary>
        public long Id { get; internal set; }

        /// <summary>
        /// 플레이어 이름
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// 포트레이트 ID
        /// </summary>
        public int PortraitId { get; internal set; }

        /// <summary>
        /// 듀얼 랭크 포인트
        /// </summary>
        public int DuelRank { get; internal set; }
    }
}
