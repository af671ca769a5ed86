/*
 * Queues a start effect that hit-blinks the targets and the Raid and Capture message at the
 * current offset, extending the shot by trigger.Duration.
 */
using System.Collections.Generic;
using ZenviRen.Presentation;
using UnityEngine;
using ZenviRen.Data;
using Melvezo;

namespace ZenviRen.DuelScene
{
    public class RaidandCaptureTriggerShot : TriggerShotBase
    {
        public RaidandCaptureTriggerShot(TriggerPresentationData trigger, List<Slot> targets) :
            base(trigger)
        {
            var battlefield = GameSystem.FindModule<BattlefieldModule>();
            
            messages.Add(duration, new TriggerStartEffect
            {
                HitBlinkList = targets,
                Trigger = trigger,
            });
            // IsSpikeBroken is a bool copied when the shot is built, so later battlefield changes
            // do not reach this message.
            messages.Add(duration, new RaidandCaptureTriggerMessage
            {
                Targets = targets,
                Trigger = trigger,
                IsSpikeBroken = battlefield.IsSpikeBroken
            });
            duration += trigger.Duration;
        }
    }
}
