/*
 * Declares an Arg message with the koKR string and a Timestamp targetTime, plus a Ret message with
 * no fields.
 */
using EvtaRel;
using SilvervineServerEngine;
using Assert = SilvervineServerEngine.Assert;

namespace ZenviRen.Protocol
{
    public class Testing_AddLiveNotice
    {
        public class Arg : IJsonMessage
        {
            public string koKR;

            public Timestamp targetTime;
            /// <summary>
            /// Both values are stored as passed, and nothing checks them.
            /// </summary>
            public Arg(string koKR, Timestamp targetTime)
            {
                this.koKR = koKR;
                this.targetTime = targetTime;
            }
        }

        public class Ret : IJsonMessage
        {

        }
    }
}
