/*
 * Builds the IronMan leader skill step. Its content depends on the FeatureMatrix config value,
 * read once when the shot is constructed.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;
using static Melvezo.GameSystem;

namespace ZenviRen.DuelScene
{
    public class IronManLeaderSkillTriggerMessage : PresentationMessageBase
    {
        public List<Slot> Targets;

        public TriggerPresentationData Trigger;
    }
    
    class IronManLeaderSkillShot : TriggerShotBase
    {
        public IronManLeaderSkillShot(TriggerPresentationData trigger, Leader leader, List<Slot> targets)
        {
            messages.Add(duration, new LeaderCommonEffectTriggerMessage { Leader = leader, Trigger = trigger });
            

            // Any FeatureMatrix value other than "Trial" adds the skill message and makes the step
            // last the trigger's duration.
            if (Config.Get("FeatureMatrix") != "Trial")
            {
                messages.Add(duration, new IronManLeaderSkillTriggerMessage { Targets = targets, Trigger = trigger });
                duration += trigger.Duration;  
            }
            else
            {
                // With "Trial", only the leader effect is queued and the step lasts a fixed 0.3
                // instead.
                duration += 0.3f;
            }
        }
    }
}
