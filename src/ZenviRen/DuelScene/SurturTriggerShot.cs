using EvtaRel;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Shot type for the Surtur trigger; its body declares no members.
    /// </summary>
    public class SurturTriggerShot : ZenviRen.Presentation.TriggerShotBase
    {
    }
}
