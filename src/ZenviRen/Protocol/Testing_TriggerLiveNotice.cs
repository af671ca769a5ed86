/*
 * Declares an Arg message and a Ret message, neither of which has any fields.
 */
using EvtaRel;
using SilvervineServerEngine;
using Assert = SilvervineServerEngine.Assert;

namespace ZenviRen.Protocol
{
    public class Testing_TriggerLiveNotice
    {
        public class Arg : IJsonMessage
        {

        }

        public class Ret : IJsonMessage
        {

        }
    }
}
