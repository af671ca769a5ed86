/*
 * Turns a JSON array pushed by the match server into a typed message. The first element names the
 * kind, and only "start" carries more data: a room info object and the duel executions kept as raw
 * JSON text. Every other kind becomes an empty subclass, which handlers tell apart only by its
 * type.
 */
using Melvezo;
using Newtonsoft.Json.Linq;
using System;

namespace ZenviRen
{
    internal class PVPMatchMessage : MessageBase
    {
        /// <summary>
        /// 듀얼 매치 관련 메시지를 파싱한다.
        /// </summary>
        /// <param name="msg">듀얼 매치 메시지</param>
        /// <returns>파싱한 결과</returns>
        public static PVPMatchMessage Parse(string msg)
        {
            var elements = JArray.Parse(msg);
            var type = elements[0].Value<string>();

            // Matching is exact and case-sensitive, so ["found"] yields a PVPMatchFoundMessage
            // while ["Found"] falls through to the exception.
            switch (type)
            {
                case "start":
                    {
                        var serializedRoomInfo = elements[1];
                        // Element 2 is not parsed here; ToString turns it back into JSON text for
                        // whatever later applies the duel.
                        var serializedExecutions = elements[2];
                        var roomInfo = serializedRoomInfo.ToObject<Protocol.PVPRoomInfo>();

                        return new PVPMatchStartMessage(roomInfo, serializedExecutions.ToString());
                    }
                case "found":
                    return new PVPMatchFoundMessage();
                case "cancel":
                    return new PVPMatchCancelMessage();
                case "opponent_canceled":
                    return new PVPMatchOpponentCancelMessage();
                case "opponent_rejected":
                    return new PVPMatchOpponentRejectMessage();
            }

            // An unknown kind throws instead of returning null, so callers must be ready to catch
            // it.
            throw new Exception($"알 수 없는 메시지 타입: {type}");
        }
    }

    internal class PVPMatchStartMessage : PVPMatchMessage
    {
        public Protocol.PVPRoomInfo RoomInfo { get; internal set; }
        public string SerializedDuel { get; internal set; }

        public PVPMatchStartMessage(Protocol.PVPRoomInfo roomInfo, string serializedDuel)
        {
            RoomInfo = roomInfo;
            SerializedDuel = serializedDuel;
        }
    }

    internal class PVPMatchFoundMessage : PVPMatchMessage { }
    internal class PVPMatchCancelMessage : PVPMatchMessage { }
    internal class PVPMatchOpponentCancelMessage : PVPMatchMessage { }
    internal class PVPMatchOpponentRejectMessage : PVPMatchMessage { }
}
