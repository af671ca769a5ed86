/*
 * A data-only message that carries the attacking slot, the presentation data, the defender's
 * target data and the local player's number.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

using ZenviRen.UI;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    public class DoctorOctopusCombatMessage : PresentationMessageBase
    {
        public Slot From;

        public CombatPresentationData Data;
        public CombatTargetData Defender;
        public PlayerNo MyPlayerNo;
    }
}
