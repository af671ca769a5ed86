/*
 * A data-only message that holds a defender leader, the attacking slot, the presentation data, a
 * target position and a flag for whether the target is a leader.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

using ZenviRen.UI;


namespace ZenviRen.DuelScene
{
    public class WhiplashCombatMessage : PresentationMessageBase
    {
        public Leader Defender;
        public Slot From;

        public CombatPresentationData Data;
        public Vector3 TargetPosition;
        public bool IsLeader;
    }
}
