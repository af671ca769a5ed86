using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Leader hit reaction added by CreateHitMessage.
    /// </summary>
    public class DefaultLeaderHitCombatShot : PresentationShotBase
    {

    }
}
