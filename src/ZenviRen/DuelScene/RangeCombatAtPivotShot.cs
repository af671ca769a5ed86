using UnityEngine;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Uses the range base as it stands, with no changes.
    /// </summary>
    public class RangeCombatAtPivotShot : RangeCombatShotBase
    {
    }
}
