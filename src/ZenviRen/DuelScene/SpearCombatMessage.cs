/*
 * A data-only message that holds the attacking slot, the presentation data and a target position
 * for a spear attack.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using ZenviRen.UI;

namespace ZenviRen.DuelScene
{
    public class SpearCombatMessage : PresentationMessageBase
    {
        public Slot From;

        public CombatPresentationData Data;
        public Vector3 TargetPosition;
    }
}
