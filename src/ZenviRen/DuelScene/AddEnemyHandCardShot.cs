using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using Melvezo;
using IxmeZa;
using UnityEngine;
using Silvervine.Remix.ContestFramework;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Shot type with no members of its own; all timing and messages come from
    /// PresentationShotBase.
    /// </summary>
    public class AddEnemyHandCardShot : PresentationShotBase
    {
    }
}
