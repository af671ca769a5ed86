/*
 * Message for the DoctorStrange trigger, carrying the slots it takes in and the slots it puts out,
 * each with a count.
 */
using EvtaRel;
using UnityEngine;

using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    public class DoctorStrangeTriggerMessage : TriggerPresentationMessageBase
    {
        public System.Collections.Generic.HashSet<Slot> InTargets;
        public System.Collections.Generic.Dictionary<Slot, int> OutTargets;
    }
}
