using UnityEngine;
using ZenviRen.Data;
using Silvervine.DatabaseReplication.NET;
using ZenviRen.DuelScene;
using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Melee combat that relies entirely on the behaviour of MeleeCombatShotBase.
    /// </summary>
    public class DefaultMeleeCombat : MeleeCombatShotBase
    {
    }
}
