/*
 * Declares an Arg message with no fields and a Ret message holding a userPatch passed to its
 * constructor.
 */
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
    public class Testing_ResetRecentMatch
    {
        public class Arg : IJsonMessage
        {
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
