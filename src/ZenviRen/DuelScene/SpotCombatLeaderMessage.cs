/*
 * A data-only message that holds the source slot, a leader, a target slot and the presentation
 * data.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    public class SpotCombatLeaderMessage : PresentationMessageBase
    {
        public Slot From;
        public Leader Leader;
        public Slot Target;

	    public CombatPresentationData Data;
    }
}
