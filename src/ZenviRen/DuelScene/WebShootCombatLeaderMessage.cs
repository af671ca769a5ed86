/*
 * A data-only message that carries source and destination slots, the presentation data and a
 * target position for a web shot.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using ZenviRen.UI;

namespace ZenviRen.DuelScene
{
    public class WebShootCombatLeaderMessage : PresentationMessageBase
    {
        public Slot From;
        public Slot To;

        public CombatPresentationData Data;
        public Vector3 TargetPosition;
    }
}
