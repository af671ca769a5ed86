/*
 * Data for Rhino's trigger: the source slot, a position to move to, and the trigger's named
 * timings and prefabs.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.DuelScene;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.Presentation
{
    public class RhinoTriggerMessage_Remake : PresentationMessageBase
    {
        public Slot From;

        public Vector3 MoveTargetPosition;
        public Dictionary<string, float> Timing;
        public Dictionary<string, TriggerPrefab> Prefab;
    }
}
