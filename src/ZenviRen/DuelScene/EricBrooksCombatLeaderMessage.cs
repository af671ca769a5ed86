/*
 * A data-only message that carries a defender leader, the source slot, a target leader, a target
 * position and the presentation data.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using ZenviRen.UI;

namespace ZenviRen.DuelScene
{
    public class EricBrooksCombatLeaderMessage : PresentationMessageBase
    {
        public Leader Defender;
        public Slot From;
        public Leader TargetLeader;
        public Vector3 TargetPosition;

        public CombatPresentationData Data;
    }
}
