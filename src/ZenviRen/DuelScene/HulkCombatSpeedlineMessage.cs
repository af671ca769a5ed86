/*
 * A data-only message that carries the attacking slot, a target position and the presentation data
 * for speed lines.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    public class HulkCombatSpeedlineMessage : PresentationMessageBase
    {
        public Slot From;

        public Vector3 TargetPosition;
        public CombatPresentationData Data;
    }
}
