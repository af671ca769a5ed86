/*
 * Per-rarity settings keyed by the CardRarity in Name, with a MoneyType and three integer values.
 */
using EvtaRel;

namespace ZenviRen.Protocol
{
    public class CardRarityData
    {
        public CardRarity Name;
        public MoneyType ParticleName;
        public int ParticleExchange;
        public int RatioOfExtraToParticle;
        public int CardPoint;
    }
}
