/*
 * Turns a matchmaking notification into a typed message. The notification is a JSON array whose
 * first element names the event, and Parse maps each known name to one of the subclasses below.
 * Only "start" carries a payload: a room info object and a serialized duel string. Every other
 * subclass is empty and is told apart by its type alone.
 */
using System;
using Melvezo;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using ZenviRen.Protocol;

namespace ZenviRen
{
    class RankingPVPMatchMessage : MessageBase
    {
        public static RankingPVPMatchMessage Parse(string msg)
        {
            // For example ["start", {...}, "..."] yields a start message built from elements 1 and
            // 2, while ["found"] reads nothing past element 0.
            var elements = JArray.Parse(msg);
            var type = elements[0].Value<string>();

            switch (type)
            {
                case "found":
                    return new RankingPVPMatchFoundMessage();
                case "cancel":
                    return new RankingPVPMatchCancelMessage();
                case "opponent_canceled":
                    return new RankingPVPMatchOpponentCancelMessage();
                case "start":
                    return new RankingPVPMatchStartMessage(
                        elements[1].ToObject<PVPRoomInfo>(),
                        elements[2].ToObject<string>()
                    );
                case "opponent_rejected":
                    return new RankingPVPMatchOpponentRejectMessage();
                // Any other type string, including a different letter case, throws, so callers
                // must handle the exception.
                default:
                    throw new Exception("알 수 없는 메시지 타입");
            }
        }
    }

    class RankingPVPMatchStartMessage : RankingPVPMatchMessage
    {
        /// <summary>
        /// The setters are internal, so code outside this assembly can only read these values.
        /// </summary>
        public PVPRoomInfo RoomInfo { get; internal set; }
        public string SerializedDuel { get; internal set; }

        public RankingPVPMatchStartMessage(PVPRoomInfo roomInfo, string serializedDuel)
        {
            RoomInfo = roomInfo;
            SerializedDuel = serializedDuel;
        }
    }

    class RankingPVPMatchFoundMessage : RankingPVPMatchMessage
    {

    }

    class RankingPVPMatchCancelMessage : RankingPVPMatchMessage
    {

    }

    class RankingPVPMatchOpponentCancelMessage : RankingPVPMatchMessage
    {

    }

    class RankingPVPMatchOpponentRejectMessage : RankingPVPMatchMessage
    {

    }
}
