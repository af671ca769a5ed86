/*
 * Arg holds only the inviter's long user id, and Ret is an empty IJsonMessage with no fields.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class FriendPVP_RejectDuel {
        public class Arg : IJsonMessage {
            public long inviterUserId;
            public Arg(long inviterUserId) {
                this.inviterUserId = inviterUserId;
            }
        }
        public class Ret : IJsonMessage {
        }
    }
}
