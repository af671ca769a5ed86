/*
 * Builds the Venom leader skill step in one of two forms, chosen by whether any target slots were
 * given. With targets it plays the leader effect plus a buff on them; without targets it plays an
 * effect and a hit on the leader itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using Object = UnityEngine.Object;

namespace ZenviRen.DuelScene
{
    public class VenomLeaderSkillTriggerMessage : PresentationMessageBase
    {
        public Leader Leader;

        public TriggerPresentationData Trigger;
    }
    
    public class VenomLeaderSkillTriggerShot : TriggerShotBase
    {
        public VenomLeaderSkillTriggerShot(TriggerPresentationData trigger, Leader from, List<Slot> targets)
        {
            // With targets, all four messages start together at the current offset and the step
            // lasts the trigger's duration.
            if (targets.Count != 0)
            {
                messages.Add(duration, new LeaderCommonEffectTriggerMessage { Leader = from, Trigger = trigger});
                messages.Add(duration, new VenomLeaderSkillTriggerMessage { Leader = from, Trigger = trigger});
                messages.Add(duration, new TriggerStartEffect {Trigger = trigger,EffectBlinkList = targets});
                messages.Add(duration, new BuffTriggerMessage {Trigger = trigger, Targets = targets});
                duration += trigger.Duration;
            }
            else
            {
                // With no targets, messages are keyed by the TriggerTiming values as given, not
                // added to duration. Each of the three keys must exist, or the dictionary lookup
                // throws.
                var timing = trigger.TriggerTiming;
                messages.Add(duration, new TriggerStartLeaderEffect{HitBlinkList = new List<Leader>{from}, Trigger = trigger});
                messages.Add(timing["OnTurnEffectStartTime"], new LeaderCommonEffectTriggerMessage { Leader = from, Trigger = trigger });
                messages.Add(timing["OnVenomEffectStartTime"], new VenomLeaderSkillTriggerMessage { Leader = from, Trigger = trigger});
                messages.Add(timing["OnTurnHitStartTime"], new HitLeaderMessage { Player = from.PlayerNo,HitEffect = "Prefabs/FX/Eff_Hit"});
                // The step ends where the hit message starts: with OnTurnHitStartTime 1.2 and
                // duration 0, duration becomes 1.2.
                duration += timing["OnTurnHitStartTime"];
            }
        }
    }
}
