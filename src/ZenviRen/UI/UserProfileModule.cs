/*
 * Message types a module sends to update the displayed gold, gem and leader card data, together or
 * one at a time.
 */
using EvtaRel.Data;

namespace ZenviRen.UI
{
    public class UserProfileModule : Melvezo.Module
    {
        /// <summary>
        /// Carries all three values at once.
        /// </summary>
        public class UpdateData : Melvezo.MessageBase
        {
            public int Gold { get; set; }

            public int Gem { get; set; }

            public CardData LeaderCardData { get; set; }
        }

        public class UpdageGold : Melvezo.MessageBase
        {
            public int Gold { get; set; }
        }

        public class UpdateGem : Melvezo.MessageBase
        {
            public int Gem { get; set; }
        }

        public class UpdateLeader : Melvezo.MessageBase
        {
            public CardData LeaderCardData { get; set; }
        }
    }
}
