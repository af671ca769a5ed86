/*
 * Filters the target slots down to those holding a character controlled by the opposing player. It
 * queues a start effect and the skill message at the same time, then lengthens the shot by the
 * trigger's duration.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    internal class SurturLeaderSkillShot : TriggerShotBase
    {
        public SurturLeaderSkillShot(PlayerNo usePlayerNo, TriggerPresentationData trigger, List<Slot> targets)
        {
            // 敵キャラだけにヒットエフェクトを出すためにフィルタ
            var hitBlinkTargets = new List<Slot>();

            foreach (var target in targets)
            {
                var c = target.Character;
                // Empty slots and the user's own characters are skipped. With three targets where
                // one is empty and one is the user's, HitBlinkList holds just one slot.
                if (c != null && c.Card.Controller == usePlayerNo.GetOppositePlayerNo())
                {
                    hitBlinkTargets.Add(target);
                }
            }

            // 点滅を開始
            messages.Add(duration, new TriggerStartEffect
            {
                Trigger = trigger,
                HitBlinkList = hitBlinkTargets,
            });

            // Targets keeps every slot, while HitTarget carries only the filtered ones.
            messages.Add(duration, new SurturLeaderSkillMessage
            {
                Trigger = trigger,
                Targets = targets,
                HitTarget = hitBlinkTargets,
            });

            duration += trigger.Duration;
        }
    }
}
