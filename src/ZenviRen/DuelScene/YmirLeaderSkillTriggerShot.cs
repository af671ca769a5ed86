/*
 * Plays the Ymir condition change: one message carrying trigger, target slots and condition ID
 * starts at the current offset. The step then lasts the trigger's duration.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using DG.Tweening;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class YmirLeaderSkillMessage : TriggerPresentationMessageBase
    {
        public int ConditionID;
    }

    class YmirLeaderSkillConditionChangedShot : TriggerShotBase
    {
        public YmirLeaderSkillConditionChangedShot(TriggerPresentationData trigger, List<Slot> targets, int conditionID)
        {
            messages.Add(duration, new YmirLeaderSkillMessage
            {
                Trigger = trigger,
                Targets = targets,
                ConditionID = conditionID
            });
            duration += trigger.Duration;
        }
    }
}
