/*
 * Declares an Arg message with no fields and a Ret message whose userPatch is set through its
 * constructor.
 */
using EvtaRel;
using SilvervineServerEngine;
using Assert = SilvervineServerEngine.Assert;


namespace ZenviRen.Protocol
{
    public class Testing_ForceReceiveDailyReward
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
