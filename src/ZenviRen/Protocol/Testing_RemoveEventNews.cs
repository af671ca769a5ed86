/*
 * Declares an Arg message holding one tableKey string and an empty Ret message.
 */
using EvtaRel;
using SilvervineServerEngine;
using Assert = SilvervineServerEngine.Assert;

namespace ZenviRen.Protocol
{
    public class Testing_RemoveEventNews
    {
        public class Arg : IJsonMessage
        {
            public string tableKey;
            /// <summary>
            /// tableKey is stored as passed, null included.
            /// </summary>
            public Arg(string tableKey)
            {
                this.tableKey = tableKey;
            }
        }

        public class Ret : IJsonMessage
        {
        }
    }
}
