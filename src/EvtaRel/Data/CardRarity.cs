using System;
using Sirenix.OdinInspector;

namespace EvtaRel.Data
{
    /// <summary>
    /// Rarity tiers listed from lowest to highest.
    /// </summary>
    [Serializable]
    public enum CardRarity
    {
        Common,
        Uncommon,
        Rare,
        Epic,
        Legendary,
        /// <summary>
        /// The same value as Rare ("Rare or higher" checks); declared last, so Rare keeps its name.
        /// </summary>
        CardRarity_Rare = Rare,
    }
}
