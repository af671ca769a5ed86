/*
 * Turns one attacker slot and a list of targets into a chain of combat shots, one per defender,
 * merged one after another. Targets are wrapped as CombatTargetData at construction. The attacker
 * is captured only in Build, so GetData(CombatDataType) works only once Build has started, for
 * example from GetCombatPresentationData. Subclasses supply the presentation data and can react to
 * each defender's absolute hit time through OnHitTiming.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public abstract class CombatTriggerShotBase : TriggerShotBase
    {
        protected readonly List<CombatTargetData> Defenders;

        private CombatTargetData attacker;

        protected Slot from;

        private CombatShotFactory module;

        protected abstract CombatPresentationData GetCombatPresentationData();


        protected CombatTriggerShotBase( 
            Slot from, 
            List<Slot> targets,
            bool hitBlink = true)
        {
            Defenders = new List<CombatTargetData>();
            this.from = from;
            foreach (var target in targets)
            {
                // Slot targets take their red-blink flag from hitBlink; leader targets keep it
                // false.
                Defenders.Add(new CombatTargetData(target).PlayRedBlinkFlag(hitBlink));
            }
        }

        protected CombatTriggerShotBase(Slot from, List<Leader> targets)
        {
            Defenders = new List<CombatTargetData>();
            this.from = from;
            foreach (var target in targets)
            {
                Defenders.Add(new CombatTargetData(target));
            }
        }

        /// <summary>
        /// Finds the factory module on first use and caches it.
        /// </summary>
        private CombatShotFactory Module =>
            module ?? (module = Melvezo.GameSystem.FindModule<CombatShotFactory>());

        protected CombatPresentationData GetData(CombatDataType type)
        {
            return Module.GetCombatPresData(attacker.Name, type);
        }

        protected CombatPresentationData GetData(string presName)
        {
            // Falls back to the default character data when no data exists under that name.
            return Module.GetData(presName) ?? Module.GetDefaultCombatData(CombatDataType.Character);
        }
        
        protected virtual void OnHitTiming(float startTime, CombatTargetData defender)
        {
        }

        protected void PlayTriggerPrefab(float startTime, CombatTargetData target, TriggerPrefab prefab)
        {
            messages.Add(startTime, new PlayTriggerPrefabMessage
            {
                Target = target,
                Prefab = prefab,
                ForcePlay = true
            });
        }


        public override float Build()
        {
            attacker = new CombatTargetData(from);
            var data = GetCombatPresentationData();
            foreach (var defender in Defenders)
            {
                var shot = Module.CreateShot(attacker, defender, data);
                // Must run before Merge so it sees the start time of this shot. For example, if
                // earlier shots end at 1.2 and this one hits at 0.4, OnHitTiming receives 1.6.
                OnHitTiming(duration + shot.GetHitTiming(), defender);
                duration = Merge(shot, duration);
            }

            return duration;
        }
    }
}
