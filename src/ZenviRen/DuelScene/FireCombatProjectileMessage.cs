/*
 * Carries the attacking target, the aim point, the projectile data, and a pivot that is null when
 * the named prefab is absent.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class FireCombatProjectileMessage: PresentationMessageBase
    {
        public Vector3 TargetPosition;
        public CombatTargetData Attacker;
        public ProjectileData ProjectileData;
        public TriggerPrefab Pivot;
    }
}
