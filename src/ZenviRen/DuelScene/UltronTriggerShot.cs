using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Shot type for the Ultron trigger; its body declares no members.
    /// </summary>
    public class UltronTriggerShot : ZenviRen.Presentation.TriggerShotBase
    {
    }
}
