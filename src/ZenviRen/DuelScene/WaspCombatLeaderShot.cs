namespace ZenviRen.DuelScene
{
    public class WaspCombatLeaderMessage : CombatLeaderMessageBase
    {
        /// <summary>
        /// Moment the attacker starts returning after the hit.
        /// </summary>
        public float ReturnStartTime;
    }

    /// <summary>
    /// Uses melee behaviour unchanged from its base class.
    /// </summary>
    public class WaspCombatLeaderShot : MeleeCombatShotBase
    {
      
    }
}
