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
    }
}
