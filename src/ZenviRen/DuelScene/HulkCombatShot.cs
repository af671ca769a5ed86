using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using DataEntity;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Uses the melee base as it stands, with no changes.
    /// </summary>
    public class HulkCombatShot : MeleeCombatShotBase
    {
    }
}
