/*
 * Declares an Arg message holding one bool flag named all, and a Ret message carrying a userPatch
 * set by its constructor.
 */
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
    public class Testing_ResetAttendance
    {
        public class Arg : IJsonMessage
        {
            public bool all;

            public Arg(bool all)
            {
                this.all = all;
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
