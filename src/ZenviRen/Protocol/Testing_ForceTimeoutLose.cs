/*
 * Declares an empty Arg message and a Ret message carrying one bool, isForceLose, set through its
 * constructor.
 */
using EvtaRel;
using SilvervineServerEngine;
using Assert = SilvervineServerEngine.Assert;

namespace ZenviRen.Protocol
{
    public class Testing_ForceTimeoutLose
    {
        public class Arg : IJsonMessage
        {
        }

        public class Ret : IJsonMessage
        {
            public bool isForceLose;

            public Ret(bool isForceLose)
            {
                this.isForceLose = isForceLose;
            }
        }
    }
}
