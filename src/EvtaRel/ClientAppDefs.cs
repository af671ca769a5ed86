namespace EvtaRel
{
    /// <summary>
    /// Definitions shared by the client app.
    /// </summary>
    public static class ClientAppDefs
    {
        /// <summary>
        /// The version a feature is shown in, compared with the int of FeatureMatrix.Get: LevelUp_v1 is the enabled
        /// option (FeatureOption.Enable, 0), as FeatureMatrix.State.SecondPhase reads the same "ChallengeSeasonView" row.
        /// </summary>
        public enum FeatureState
        {
            LevelUp_v1 = 0,
        }
    }
}
