/*
 * Declares two trigger message types: one that carries its own prefabs, timings and a world target
 * position without deriving from the trigger message base, and one on-hit message adding nothing.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class MsGalleniaAttackSideTriggerMessage : PresentationMessageBase
    {
        public Slot From;

        public Dictionary<string, TriggerPrefab> Prefab;
        public Dictionary<string, float> Timing;
        public Vector3 TargetPosition;
    }

    public class MsGalleniaAttackSideOnHitTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
