/*
 * Turns a JSON array whose first element names a duel event into a typed message. "new_execution"
 * reads an integer from the second element, the two opponent events read nothing more, and any
 * other name falls back to a plain DuelMessage instead of failing.
 */
using Melvezo;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZenviRen.Protocol;
using UnityEngine;

namespace ZenviRen
{
    class DuelMessage : MessageBase
    {
        public DuelMessage()
        {
        }

        public static DuelMessage Parse(string msg)
        {
            var arr = JArray.Parse(msg);
            // The first element decides the subclass, so the text must be a JSON array with at
            // least one element.
            var type = arr[0].Value<string>();

            if (type == "new_execution")
                return new DuelNewExecutionMessage(arr[1].Value<int>());
            if (type == "opponent_ready")
                return new PVPMatchOpponentReadyMessage();
            if (type == "opponent_conceded")
                return new PVPOpponentConcededMessage();
            else
                return new DuelMessage();
        }
    }

    class DuelNewExecutionMessage : DuelMessage
    {
        public int Sn { get; internal set; }

        public DuelNewExecutionMessage(int sn)
        {
            Sn = sn;
        }
    }

    class PVPMatchOpponentReadyMessage : DuelMessage
    {
        public PVPMatchOpponentReadyMessage() { }
    }

    class PVPOpponentConcededMessage : DuelMessage
    {
        public PVPOpponentConcededMessage() { }
    }
}
