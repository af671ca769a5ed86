/*
 * Message data for playing a trigger prefab: the target, the prefab, a pivot prefab and a
 * force-play flag.
 */
using UnityEngine;
using ZenviRen.Data;
using ZenviRen.Presentation;
using Melvezo;
using EvtaRel.Duel;
using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    public class PlayTriggerPrefabMessage : PresentationMessageBase
    {
        public CombatTargetData Target;
        public TriggerPrefab Prefab;
        public TriggerPrefab Pivot;
        public bool ForcePlay;
    }
}
