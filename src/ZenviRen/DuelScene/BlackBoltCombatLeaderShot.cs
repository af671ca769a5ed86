namespace ZenviRen.DuelScene
{
    public class BlackBoltCombatLeaderMessage : CombatLeaderMessageBase
    {
        
    }

    /// <summary>
    /// Skill shot whose hit moment comes straight from the presentation data.
    /// </summary>
    public class BlackBoltCombatLeaderShot : SkillCombatShotBase
    {
        public override float GetHitTiming()
        {
            // Throws KeyNotFoundException if the data has no "HitStartTime" timing entry.
            return Data.Timing["HitStartTime"];
        }
    }
}
