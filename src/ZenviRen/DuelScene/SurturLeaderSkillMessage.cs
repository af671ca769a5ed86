/*
 * A trigger message that also carries HitTarget, the filtered list of slots that get the hit
 * effect.
 */
namespace ZenviRen.DuelScene
{
    public class SurturLeaderSkillMessage : TriggerPresentationMessageBase
    {
        public System.Collections.Generic.List<Slot> HitTarget;
    }
}
