/*
 * Declares an Arg message holding one productId and a Ret message with a public userPatch.
 */
using EvtaRel;
using SilvervineServerEngine;
using Assert = SilvervineServerEngine.Assert;

namespace ZenviRen.Protocol
{
    public class Testing_DeliverInAppPurchaseData
    {
        public class Arg : IJsonMessage
        {
            public string productId;
            public Arg(string productId)
            {
                this.productId = productId;
            }
        }

        /// <summary>
        /// Ret has no constructor, so userPatch remains null unless set after construction.
        /// </summary>
        public class Ret : IJsonMessage
        {
            public DocumentPatch userPatch;
        }
    }
}
