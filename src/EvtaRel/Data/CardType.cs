using System;

namespace EvtaRel.Data
{
    /// <summary>
    /// Two character card kinds, plus event and leader cards.
    /// </summary>
    [Serializable]
    public enum CardType
    {
        MeleeCharacterCard,
        RangeCharacterCard,
        EventCard,
        LeaderCard,
        /// <summary>
        /// Past the last card type: "any type" in filters.
        /// </summary>
        Total,
    }
}
