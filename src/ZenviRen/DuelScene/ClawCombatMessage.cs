/*
 * A data-only message that carries the whole defender target data, not just a position, with the
 * slot and data.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

using ZenviRen.UI;


namespace ZenviRen.DuelScene
{
    public class ClawCombatMessage : PresentationMessageBase
    {
        public Slot From;

        public CombatPresentationData Data;
        public CombatTargetData Defender;
    }
}
