using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Character hit reaction added by CreateHitMessage.
    /// </summary>
    public class DefaultCharacterHitCombatShot : PresentationShotBase
    {

    }
}
