/*
 * A message with a condition id, plus a shot that queues only that message with the source,
 * targets and condition id, without changing duration.
 */
using ZenviRen.Data;
using ZenviRen.DuelScene;
using Melvezo;
using System.Collections.Generic;

namespace ZenviRen.Presentation
{
    public class CleaShieldShotMessage : TriggerPresentationMessageBase
    {
        /// <summary>
        /// Passed through unchanged from the shot's conditionID argument.
        /// </summary>
        public int ConditionID;
    }

    public class CleaShieldShot : TriggerShotBase
    {
        public CleaShieldShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, int conditionID)
        {
            messages.Add(duration, new CleaShieldShotMessage()
            {
                From = from,
                Trigger = trigger,
                Targets = targets,
                ConditionID = conditionID
            });
        }
    }
}
