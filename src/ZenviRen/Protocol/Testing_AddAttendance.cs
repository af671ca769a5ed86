/*
 * Pairs two IJsonMessage types under one class: Arg holds a single int count and Ret holds a
 * userPatch, each filled only through its constructor.
 */
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
    public class Testing_AddAttendance
    {
        public class Arg : IJsonMessage
        {
            public int count;

            /// <summary>
            /// Stores count as given, so zero or negative values pass through unchanged.
            /// </summary>
            public Arg(int count)
            {
                this.count = count;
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
