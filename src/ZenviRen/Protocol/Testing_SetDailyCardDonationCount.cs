/*
 * Declares an Arg message holding an int count and a Ret message holding a userPatch. Both
 * constructors only copy their parameters.
 */
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
    public class Testing_SetDailyCardDonationCount
    {
        public class Arg : IJsonMessage
        {
            public int count;

            /// <summary>
            /// There is no range check, so a negative count is kept.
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
