/*
 * Declares an Arg message holding an itemName and a Ret message with a public userPatch field.
 */
using EvtaRel;
using SilvervineServerEngine;
using Assert = SilvervineServerEngine.Assert;

namespace ZenviRen.Protocol
{
    public class Testing_ClearShopPurchaseRecord
    {
        public class Arg : IJsonMessage
        {
            public string itemName;
            public Arg(string itemName)
            {
                this.itemName = itemName;
            }
        }

        /// <summary>
        /// Ret has no constructor, so userPatch stays null until assigned directly.
        /// </summary>
        public class Ret : IJsonMessage
        {
            public DocumentPatch userPatch;
        }
    }
}
