/*
 * A data-only message that carries the attacking slot, a target position and the presentation data
 * for an on-hit effect.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    public class HulkCombatOnHitMessage : PresentationMessageBase
    {
        public Slot From;

        public Vector3 TargetPosition;
        public CombatPresentationData Data;
    }
}
