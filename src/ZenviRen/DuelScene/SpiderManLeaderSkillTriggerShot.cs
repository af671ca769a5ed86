using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel.Execution;
using DuelDataAccess;


namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Carries the trigger and the resource count change for this skill.
    /// </summary>
    public class SpiderManLeaderSkillTriggerMessage : PresentationMessageBase
    {
        public TriggerPresentationData Trigger;

        public SetPlayerResourceCount SetResource;
    }
    class SpiderManLeaderSkillTriggerShot : UnrolledShotBase
    {
    }
}
