/*
 * A data-only message that holds the firing slot, the presentation data and the target position
 * for a single beam.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using ZenviRen.UI;

namespace ZenviRen.DuelScene
{
    public class FireSingleBeamCombatMessage : PresentationMessageBase
    {
        public Slot From;

        public CombatPresentationData Data;
        public Vector3 TargetPosition;
    }
}
