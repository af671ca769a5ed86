/*
 * Builds a trigger shot that runs the combat timeline against the first target only, while the
 * full target list blinks and is given to the jump-attack message. The constructor queues the
 * trigger start effect and a start message at the current duration. It then moves the duration
 * past the trigger's "AttackStartTime". At hit timing, one message carrying the first target and
 * all targets is queued.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using System.Collections.Generic;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 트리거 연출 + 아래에서 왼쪽으로 캐릭터 점프해서 치는 연출
    /// </summary>
    public partial class BlackPantherModernTriggerShot : CombatTriggerShotBase
    {
        private readonly Slot firstTarget;
        private readonly List<Slot> targets;
        private readonly TriggerPresentationData trigger;

        /// <summary>
        /// The base gets only firstTarget, with hitBlink off; blinking for every target is carried
        /// by TriggerStartEffect's HitBlinkList instead.
        /// </summary>
        public BlackPantherModernTriggerShot(TriggerPresentationData trigger, Slot from, Slot firstTarget, List<Slot> targets)
            : base(from, new List<Slot> { firstTarget }, hitBlink: false)
        {
            this.from = from;
            this.firstTarget = firstTarget;
            this.targets = targets;
            this.trigger = trigger;
            messages.Add(duration, new TriggerStartEffect { Trigger = trigger, HitBlinkList = targets });
            messages.Add(duration, new BlackPantherModernStartTriggerMessage { From = from, Trigger = trigger });
            duration += trigger.TriggerTiming["AttackStartTime"];
        }


        /// <summary>
        /// Does not call the base; it queues a single BlackPantherModern message at the given start
        /// time.
        /// </summary>
        protected override void OnHitTiming(float startTime, CombatTargetData defender)
        {
            messages.Add(startTime, new BlackPantherModernTriggerMessage { From = from, Trigger = trigger, FirstTarget = firstTarget, Targets = targets });
        }

        protected override CombatPresentationData GetCombatPresentationData()
        {
            return GetData("Trigger_BlackPantherMoveToTarget");
        }
    }
}
