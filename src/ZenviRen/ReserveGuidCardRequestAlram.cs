/*
 * Two message payloads: a card-request availability time and a guild-scene entry flag.
 */
using Melvezo;
using SilvervineServerEngine;

namespace ZenviRen
{
    public class ReserveGuidCardRequestAlram : MessageBase
    {
        public Timestamp CardRequestableTime;
    }
    public class EnteredGuildScene : MessageBase
    {
        public bool Entered;
    }
}
