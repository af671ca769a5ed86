using ZenviRen.Presentation;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// No members are declared here, so it adds nothing to PresentationShotBase.
    /// </summary>
    public class SetCharacterControllerShot : PresentationShotBase {}
}
