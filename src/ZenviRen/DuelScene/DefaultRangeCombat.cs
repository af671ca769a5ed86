using UnityEngine;

using Silvervine.DatabaseReplication.NET;
using ZenviRen.DuelScene;
using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Ranged combat that relies entirely on the behaviour of RangeCombatShotBase.
    /// </summary>
    public class DefaultRangeCombat : RangeCombatShotBase
    {
    }
}
