/*
 * Arg is empty; Ret returns a DocumentPatch together with a list of special-offer product id
 * strings.
 */
namespace ZenviRen.Protocol {
    using System.Collections.Generic;
    using SilvervineServerEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Shop_ReadAll {
        public class Arg : IJsonMessage {
        }
        public class Ret : IJsonMessage {
            public DocumentPatch userPatch;
            public List<string> specialOfferProductIds;
            public Ret(DocumentPatch userPatch, List<string> specialOfferProductIds) {
                this.userPatch = userPatch;
                this.specialOfferProductIds = specialOfferProductIds;
                // Only the list is null-checked; userPatch may be null, and an empty list passes.
                Assert.IsNotNull( specialOfferProductIds, "must not be null: specialOfferProductIds List<string>" );
            }
        }
    }
}
