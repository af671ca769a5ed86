using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// No members are declared here, so it adds nothing to PresentationShotBase.
    /// </summary>
    class SetCharacterHpShot : PresentationShotBase
    {};
}
