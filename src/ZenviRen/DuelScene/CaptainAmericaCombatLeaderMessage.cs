/*
 * A data-only message that holds the attacking slot, the targeted leader and the presentation data
 * for a leader attack.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    public class CaptainAmericaCombatLeaderMessage : PresentationMessageBase
    {
        public Slot From;
        public Leader TargetLeader;

        public CombatPresentationData Data;
    }
}
