/*
 * A data-only message that carries the attacking slot, the defender's target data and the
 * presentation data.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    public class ThunderBallCombatMessage : PresentationMessageBase
    {
        public Slot From;

        public CombatTargetData Defender;
        public CombatPresentationData Data;
    }
}
