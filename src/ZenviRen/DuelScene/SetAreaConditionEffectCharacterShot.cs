using EvtaRel;
using ZenviRen.Presentation;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// No members are declared here, so it adds nothing to PresentationShotBase.
    /// </summary>
    public class SetAreaConditionEffectCharacterShot : PresentationShotBase {}
}
