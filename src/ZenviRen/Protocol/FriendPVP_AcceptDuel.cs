/*
 * Arg holds the inviter's user id as a long; Ret takes its DocumentPatch through a constructor, so
 * it has no parameterless constructor.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class FriendPVP_AcceptDuel {
        public class Arg : IJsonMessage {
            public long inviterUserId;
            public Arg(long inviterUserId) {
                this.inviterUserId = inviterUserId;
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
