/*
 * Stages a trigger in three parts at different offsets: an effect-blink start at the current
 * duration, a battlefield sweep at the ShowRadarStartTime timing and a buff at BuffStartTime, then
 * advances duration by the trigger's length.
 */
using System.Collections.Generic;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class BoxofScrapsTriggerShot : TriggerShotBase
    {
        public BoxofScrapsTriggerShot(TriggerPresentationData trigger, List<Slot> targets,
            DropCosmicCube dropCosmic,
            bool isMyTurn, PlayerNo playerNo)
        {
            var timing = trigger.TriggerTiming;
            messages.Add(duration, new TriggerStartEffect()
            {
                EffectBlinkList = targets,
                Trigger = trigger,
            });

            // The sweep gets a one-entry map from the drop's slot to its shard count.
            var rp = new Melvezo.EnumDictionary<SlotEnum, int>();
            rp[dropCosmic.SlotEnum] = dropCosmic.ShardCount;

            // Keyed by the raw timing value, not offset by duration.
            messages.Add(timing["ShowRadarStartTime"], new SweepBattlefieldMessage()
            {
                Player = playerNo,
                IsMyTurn = isMyTurn,
                SlotEnumResourcePair = rp
            });


            messages.Add(timing["BuffStartTime"], new BuffTriggerMessage()
            {
                Trigger = trigger,
                Targets = targets,
            });
            duration += trigger.Duration;
        }
    }
}
