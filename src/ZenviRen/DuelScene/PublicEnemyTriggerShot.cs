/*
 * Plays a start effect that flashes every target white and hit-blinks only the center target, then
 * waits for the attack start timing. It then turns each execution into a shot placed at the
 * running duration. Pincer attacks get a PincerAttackShot, SetCharacterHp entries are skipped, and
 * the rest go through MakeShotAndMerge.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class PublicEnemyTriggerMessage : TriggerPresentationMessageBase { }
    
    public class PublicEnemyTriggerShot : UnrolledShotBase
    {
        public PublicEnemyTriggerShot(TriggerPresentationData trigger, List<Slot> targets, Slot centerTarget, TriggerExecution execution, Duel duel)
        {
            messages.Add(
                duration,
                new TriggerStartEffect
                {
                    WhiteBlinkList = targets,
                    HitBlinkList = new List<Slot> { centerTarget },
                    Trigger = trigger,
                }
            );

            // Uses TryGetTriggerTiming with 0f as its default argument, unlike the indexer lookups
            // in the other shots.
            duration += trigger.TryGetTriggerTiming("AttackStartTime", 0f);
            
            // ダメージ
            foreach (var e in execution.Executions)
            {
                switch (e)
                {
                    case PincerAttack pincerAttack:
                        var shot = new PincerAttackShot(pincerAttack.AttackResults, trigger);
                        // duration takes the value Merge returns, and the next execution is placed
                        // from that value.
                        duration = Merge(shot, duration);
                        break;
                    // イベントを表示すると虹彩エフェクトが発動してしまう
                    case SetCharacterHp _:
                        continue;
                    default:
                        MakeShotAndMerge(e, duel, ref duration);
                        break;
                }
            }
        }
    }
}
