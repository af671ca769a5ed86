/*
 * Two predicates over TargettingFilter. One is true for Character, Ally and Enemy, the other for
 * HasRecruitCharacterInLibrary and OutsidetheBoxFilter, and any other value gives false.
 */
namespace EvtaRel.Duel
{
    public static class FilterExt
    {
        public static bool IsCheckCharacter(this TargettingFilter filter)
        {
            return  filter == TargettingFilter.Character || filter == TargettingFilter.Ally || filter == TargettingFilter.Enemy;
        }

        public static bool IsLeaderFilterType(this TargettingFilter fileter)
        {
            return fileter == TargettingFilter.HasRecruitCharacterInLibrary || fileter == TargettingFilter.OutsidetheBoxFilter;
        }
    }
}
