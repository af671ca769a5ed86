/*
 * A data-only message that holds the source slot, a leader, a destination slot and the
 * presentation data.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    public class ElectroCombatLeaderMessage : PresentationMessageBase
    {
        public Slot From;
        public Leader Leader;
        public Slot To;

        public CombatPresentationData Data;
    }
}
