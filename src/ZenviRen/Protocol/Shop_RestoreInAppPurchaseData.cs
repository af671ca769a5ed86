/*
 * Arg is empty; Ret carries a RestoreStatus list and a DocumentTableResync list, both required to
 * be non-null by its constructor, and has no DocumentPatch.
 */
namespace ZenviRen.Protocol {
    using System.Collections.Generic;
    using SilvervineServerEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Shop_RestoreInAppPurchaseData {
        public class Arg : IJsonMessage {

        }
        public class Ret : IJsonMessage {
            public List<RestoreStatus> status;
            public List<DocumentTableResync> resyncList;
            public Ret(List<RestoreStatus> status, List<DocumentTableResync> resyncList) {
                this.status = status;
                this.resyncList = resyncList;
                // Only null is rejected; empty lists pass these checks.
                Assert.IsNotNull( status, "must not be null: status List<RestoreStatus>" );
                Assert.IsNotNull( resyncList, "must not be null: resyncList List<DocumentTableResync>" );
            }
        }
    }
}
