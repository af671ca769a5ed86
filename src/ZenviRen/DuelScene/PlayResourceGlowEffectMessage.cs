using EvtaRel;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Plays the resource glow effect for the target player.
    /// </summary>
    public class PlayResourceGlowEffectMessage : TriggerPresentationMessageBase
    {
        public PlayerNo TargetPlayer;
    }
}
