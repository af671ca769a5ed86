/*
 * Wraps the firearm leader combat data with a trigger opening. The start effect blinks the
 * targets, and a groggy effect is added only for knock-out triggers. A fixed 0.6 lead comes before
 * combat, and Build extends the base duration by the trigger's optional "PostDelay".
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Data;
using EvtaRel.Duel;
using System.Collections.Generic;
using System.Linq;
using Melvezo;

namespace ZenviRen.DuelScene
{
    public partial class SimpleFireTriggerShot : CombatTriggerShotBase
    {
        private readonly TriggerPresentationData trigger;

        public SimpleFireTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, TriggerType type)
            : base(from, targets, hitBlink: true)
        {
            this.trigger = trigger;
            messages.Add(duration, new TriggerStartEffect { From = from, HitBlinkList = targets, Trigger = trigger });
            if (type == TriggerType.KnockOut)
            {
                messages.Add(duration, new TriggerGroggyEffect { From = from, Trigger = trigger });
            }
            
            // A fixed 0.6 is added, whatever timing data the trigger holds.
            duration += 0.6f;
        }

        protected override CombatPresentationData GetCombatPresentationData()
        {
            // Combat data is looked up by name rather than by CombatDataType.
            return GetData("FirearmCombatLeader");
        }

        public override float Build()
        {
            var duration = base.Build();
            // GetOrDefault makes PostDelay optional: with no entry the base duration comes back
            // unchanged, and with 0.4 a base of 2.0 becomes 2.4.
            var postDelay = trigger.TriggerTiming.GetOrDefault("PostDelay", 0f);

            duration += postDelay;

            return duration;
        }
    }
}
