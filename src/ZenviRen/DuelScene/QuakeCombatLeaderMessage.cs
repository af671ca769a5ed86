/*
 * A data-only message that holds the attacking slot, a leader and the presentation data for a
 * leader attack.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    public class QuakeCombatLeaderMessage : PresentationMessageBase
    {
        public Slot From;
        public Leader Leader;

        public CombatPresentationData Data;
    }
}
