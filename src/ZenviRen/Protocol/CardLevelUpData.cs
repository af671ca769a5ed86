/*
 * Holds three integers, extra, gold and exp, for one card level-up step.
 */
namespace ZenviRen.Protocol
{
    public class CardLevelUpData
    {
        public int extra;
        public int gold;
        public int exp;
    }
}
