/*
 * Arg holds a DuelType, a target user id and a pvpVersion string, none checked here; Ret is an
 * empty IJsonMessage with no fields.
 */
namespace ZenviRen.Protocol {
    using SilvervineServerEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class FriendPVP_InviteDuel {
        public class Arg : IJsonMessage {
            public DuelType duelType;
            public long targetUserId;
            public string pvpVersion;
            public Arg(DuelType duelType, long targetUserId, string pvpVersion)
            {
                this.duelType = duelType;
                this.targetUserId = targetUserId;
                this.pvpVersion = pvpVersion;
            }
        }
        public class Ret : IJsonMessage {
        }
    }
}
