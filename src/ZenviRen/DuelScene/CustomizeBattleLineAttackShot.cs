using Melvezo;
using ZenviRen.Presentation;
using static ZenviRen.Data.DB;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Shot for battle line attacks; holds no messages of its own.
    /// </summary>
    class CustomizeBattleLineAttackShot : PresentationShotBase
    {
    }
}
