using EvtaRel;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// No members are declared here, so it adds only the base class builders.
    /// </summary>
    public class RecruitCharacterScriptTriggerShot : RecruitCharacterScriptShotBase{};
}
