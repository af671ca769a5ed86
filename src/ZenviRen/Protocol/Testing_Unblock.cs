/*
 * Declares an Arg message with one featureName string and an empty Ret message.
 */
using EvtaRel;
using SilvervineServerEngine;
using Assert = SilvervineServerEngine.Assert;

namespace ZenviRen.Protocol
{
    public class Testing_Unblock
    {
        public class Arg : IJsonMessage
        {
            public string featureName;
            /// <summary>
            /// featureName is stored as passed, null included.
            /// </summary>
            public Arg(string featureName)
            {
                this.featureName = featureName;
            }
        }

        public class Ret : IJsonMessage
        {
        }
    }
}
