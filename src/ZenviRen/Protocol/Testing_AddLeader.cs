/*
 * Declares an Arg message holding one leaderName and a Ret message holding one userPatch, each set
 * by its constructor.
 */
using EvtaRel;
using SilvervineServerEngine;
using Assert = SilvervineServerEngine.Assert;

namespace ZenviRen.Protocol
{
    public class Testing_AddLeader
    {
        public class Arg : IJsonMessage
        {
            public string leaderName;
            /// <summary>
            /// leaderName is stored as passed, including null.
            /// </summary>
            public Arg(string leaderName)
            {
                this.leaderName = leaderName;
            }
        }

        public class Ret : IJsonMessage
        {
            public DocumentPatch userPatch;

            public Ret(DocumentPatch userPatch)
            {
                this.userPatch = userPatch;
            }
        }
    }
}
