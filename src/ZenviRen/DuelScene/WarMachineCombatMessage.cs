/*
 * A data-only message that holds the firing slot, two leader references and the presentation data.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using ZenviRen.UI;

namespace ZenviRen.DuelScene
{
    public class WarMachineCombatMessage : PresentationMessageBase
    {
        public Slot From;
        public Leader Leader;
        public Leader Target;

        public CombatPresentationData Data;
    }
}
