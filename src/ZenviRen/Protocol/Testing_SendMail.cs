/*
 * Arg describes a product by type and name strings plus an int count, none checked here; Ret takes
 * its DocumentPatch through a constructor, so it has no parameterless constructor.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Testing_SendMail {
        public class Arg : IJsonMessage {
            public string productType;
            public string productName;
            /// <summary>
            /// Zero or negative counts are stored unchanged.
            /// </summary>
            public int productCount;
            public Arg(string productType, string productName, int productCount)
            {
                this.productType = productType;
                this.productName = productName;
                this.productCount = productCount;
            }
        }
        public class Ret : IJsonMessage {
            public DocumentPatch userPatch;
            public Ret( DocumentPatch userPatch ) {
                this.userPatch = userPatch;
            }
        }
    }
}
