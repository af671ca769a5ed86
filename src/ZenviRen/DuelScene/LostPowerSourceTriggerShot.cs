/*
 * Splits this trigger across three shots that share the MyBuffStartTime timing key. The start shot
 * posts one message and adds no time. The remove shot blinks the targets, merges the condition
 * executions at SilenceStartTime and ends at MyBuffStartTime. The buff shot covers the rest of
 * trigger.Duration. A slot use count is adjusted through signed Change messages posted just past
 * the shot ends.
 */
using ZenviRen.Presentation;
using ZenviRen.Data;
using System.Collections.Generic;
using EvtaRel;
using System.Runtime.CompilerServices;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene {
    public class LostPowerSourceTriggerMessage_Start:TriggerPresentationMessageBase {
        
    }

    public class LostPowerSourceTriggerShot_Start:TriggerShotBase {
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LostPowerSourceTriggerShot_Start(TriggerPresentationData trigger, List<Slot> targets) {
            // duration is not advanced, so this shot adds no length.
            this.messages.Add(this.duration, new LostPowerSourceTriggerMessage_Start() {Targets = targets, Trigger = trigger});
        }

    }


    public class LostPowerSource_ChangeSlotUseCount:PresentationMessageBase {
        public int Change;
    }

    public class LostPowerSourceTriggerMessage_RemoveTrigger:TriggerPresentationMessageBase {
        
    }
    public class LostPowerSourceTriggerShot_RemoveTrigger:TriggerShotBase {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LostPowerSourceTriggerShot_RemoveTrigger(TriggerPresentationData trigger, List<Slot> targets,
            List<ConditionTriggerExecution> ctes, EvtaRel.Duel.Duel duel) {

            var timing = trigger.TriggerTiming;
            {
                // Placed at the absolute EnemyRedBlinkStartTime, not relative to duration, and
                // with no From or Trigger set.
                this.messages.Add(timing["EnemyRedBlinkStartTime"] , new TriggerStartEffect() {HitBlinkList = targets});
                this.messages.Add(this.duration , new LostPowerSourceTriggerMessage_RemoveTrigger() {Targets = targets, Trigger = trigger});
            }
            var t = trigger.TriggerTiming["SilenceStartTime"];
            foreach (var cte in ctes) {
                var query = new PresentationShotFactoryBase.QueryShot(cte, duel);
                if (query.Query(null)) {
                    // Merge's return value is ignored, so these shots do not lengthen this one.
                    this.Merge(query.Shot, t);
                }
            }
            this.duration += timing["MyBuffStartTime"];
            {
                // Posted 0.1 after the shot's end, just outside its length.
                this.messages.Add(this.duration+0.1f ,new LostPowerSource_ChangeSlotUseCount() {Change = -1});
            }
        }
    }
    
    
    public class LostPowerSourceTriggerMessage_Buff:TriggerPresentationMessageBase {
        public float FormerShotDuration;
    }
    public class LostPowerSourceTriggerShot_Buff:TriggerShotBase {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LostPowerSourceTriggerShot_Buff(TriggerPresentationData trigger, List<Slot> targets) {
            {
                this.messages.Add(this.duration,new LostPowerSource_ChangeSlotUseCount() {Change = 1});
            }
            var timing = trigger.TriggerTiming;
            var t = timing["MyBuffStartTime"];
            {
                this.messages.Add(this.duration, new LostPowerSourceTriggerMessage_Buff() {Targets = targets , Trigger = trigger , FormerShotDuration = t});
            }
            // The remove and buff shots together span trigger.Duration. With Duration 2.0 and
            // MyBuffStartTime 0.8, the remove shot lasts 0.8 and this one lasts 1.2.
            this.duration += trigger.Duration - t ;
            {
                this.messages.Add(this.duration+0.1f,new LostPowerSource_ChangeSlotUseCount() {Change = -1 });
            } 
        }
    }
    
    
}
