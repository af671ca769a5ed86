/*
 * Pairs a level number with a requiredExp integer for that level.
 */
namespace ZenviRen.Protocol
{
    public class LevelExp
    {
        public int level;
        public int requiredExp;
    }
}
