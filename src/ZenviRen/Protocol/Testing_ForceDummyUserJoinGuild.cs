/*
 * Declares an Arg message holding one int count and a Ret message with no fields.
 */
using EvtaRel;
using SilvervineServerEngine;
using Assert = SilvervineServerEngine.Assert;


namespace ZenviRen.Protocol
{
    public class Testing_ForceDummyUserJoinGuild
    {
        public class Arg : IJsonMessage
        {
            public int count;

            /// <summary>
            /// count is stored unchecked, so zero or negative values pass through.
            /// </summary>
            public Arg(int count)
            {
                this.count = count;
            }
        }

        public class Ret : IJsonMessage
        {

        }
    }
}
