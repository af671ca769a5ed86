/*
 * Both Arg and Ret are empty IJsonMessage types, so the message carries no fields either way.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class FriendPVP_CancelInvitation {
        public class Arg : IJsonMessage {
        }
        public class Ret : IJsonMessage {
        }
    }
}
