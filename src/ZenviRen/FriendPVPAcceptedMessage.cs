/*
 * Carries the room info and the duel data, kept as a raw string, for a friendly match that both
 * players accepted; both are set by the constructor.
 */
using ZenviRen.Protocol;

namespace ZenviRen
{
    /// <summary>
    /// 친선전 : 양쪽이 모두 수락 => 듀얼 시작
    /// </summary>
    internal class FriendPVPAcceptedMessage : DuelMessage
    {
        public PVPRoomInfo RoomInfo { get; internal set; }
        public string SerializedDuel { get; internal set; }

        public FriendPVPAcceptedMessage(PVPRoomInfo roomInfo, string serializedDuel)
        {
            RoomInfo = roomInfo;
            SerializedDuel = serializedDuel;
        }
    }
}
