using EvtaRel;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Plays the common leader skill effect for the target player.
    /// </summary>
    public class PlayCommonLeaderSkillEffectMessage : TriggerPresentationMessageBase
    {
        public PlayerNo TargetPlayer;
    }
}
