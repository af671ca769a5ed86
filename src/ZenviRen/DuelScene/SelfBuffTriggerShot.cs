/*
 * Plays only the trigger's start effect from the source slot, with no target list, and lengthens
 * the shot by the trigger duration.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class SelfBuffTriggerShot : TriggerShotBase
    {
        public SelfBuffTriggerShot(TriggerPresentationData trigger, Slot from)
        {
            messages.Add(duration, new TriggerStartEffect { From = from, Trigger = trigger });
            duration += trigger.Duration;
        }

    }
}
