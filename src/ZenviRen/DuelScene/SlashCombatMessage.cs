/*
 * A data-only message that carries the attacking slot, the presentation data and a target position
 * for a slash.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using ZenviRen.UI;

namespace ZenviRen.DuelScene
{
    public class SlashCombatMessage : PresentationMessageBase
    {
        public Slot From;

        public CombatPresentationData Data;
        public Vector3 TargetPosition;
    }
}
