/*
 * Pairs a user level with an integer BonusHp for that level.
 */
namespace ZenviRen.Protocol
{
    public class UserLevelBonusData
    {
        public int Level;
        public int BonusHp;
    }
}
