/*
 * Parses friend PVP event arrays by the name in the first element. "invited" passes the whole
 * array along, "accepted" reads room info at index 1 and a serialized duel string at index 2, and
 * "rejected" reads a long at index 1.
 */
using System;
using Melvezo;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZenviRen.Protocol;
using UnityEngine;

namespace ZenviRen
{
    class FriendPVPMessage : MessageBase
    {
        public FriendPVPMessage()
        {
        }

        public static DuelMessage Parse(string msg)
        {
            var arr = JArray.Parse(msg);
            var type = arr[0].Value<string>();

            if (type == "invited")
                return new FriendPVPInvitedMessage(arr);
            else if (type == "accepted")
                return new FriendPVPAcceptedMessage(arr[1].ToObject<PVPRoomInfo>(), arr[2].ToObject<string>());
            else if (type == "rejected")
                return new FriendPVPRejectedMessage(arr[1].Value<long>());
            else
                throw new Exception("알 수 없는 메시지 타입");
        }
    }

}
