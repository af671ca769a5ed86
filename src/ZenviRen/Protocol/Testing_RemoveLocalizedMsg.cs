/*
 * Declares an Arg message holding one int msgId and a Ret message with no fields.
 */
using EvtaRel;
using SilvervineServerEngine;
using Assert = SilvervineServerEngine.Assert;

namespace ZenviRen.Protocol
{
    public class Testing_RemoveLocalizedMsg
    {
        public class Arg : IJsonMessage
        {
            public int msgId;

            /// <summary>
            /// msgId is kept as given.
            /// </summary>
            public Arg(int msgId)
            {
                this.msgId = msgId;
            }
        }

        public class Ret : IJsonMessage
        {
        }
    }
}
