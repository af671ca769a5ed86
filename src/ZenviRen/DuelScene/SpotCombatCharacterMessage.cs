/*
 * A data-only message that carries the source slot, a target slot and the presentation data.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using ZenviRen.UI;

namespace ZenviRen.DuelScene
{
    public class SpotCombatCharacterMessage : PresentationMessageBase
    {
        public Slot From;
        public Slot Target;

	    public CombatPresentationData Data;
    }
}
