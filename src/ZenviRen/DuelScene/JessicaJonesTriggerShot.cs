/*
 * Queues a start effect and a message carrying the board, shard counts, player side, targets and
 * on-screen projectile data. It then hands each of the trigger's executions to MakeShotAndMerge.
 * The executions are merged on a separate local offset that starts at ResourceDisappearTime.
 * Because that offset is separate, this shot's own duration advances only by trigger.Duration.
 */
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    public class JessicaJonesTriggerMessage : TriggerPresentationMessageBase
    {
        public bool IsMyPlayer; // 自分のプレイヤーか
        // Battle Field
        public int ShardCount; // カウントはパラメータで変化してるので、変化前の数値が必要
        public int ChangeShardCount; // ダメージを受けるカード枚数
        public bool IsBattleLineAttack; // 対戦エリア攻撃
        
        // On screen
        public ProjectileBaseData ProjectileData;
    }
    
    public class JessicaJonesTriggerShot : UnrolledShotBase
    {
        public JessicaJonesTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, bool isMyPlayer, BattlefieldBoard battlefieldBoard, int shardCount, int changeShardCount, bool isBattleLineAttack, TriggerExecution execution, Duel duel)
        {
            var timing = trigger.TriggerTiming;
            
            // 予備動作エフェクト
            var projectileData = PresentationDataRepository.Data.ProjectileData.GetData(ProjectileType.OnScreen);
            
            messages.Add(
                duration,
                new TriggerStartEffect
                {
                    From = from,
                    Trigger = trigger,
                }
            );
            
            // Targets are passed to the message only; the start effect above gets no blink list.
            messages.Add(
                duration,
                new JessicaJonesTriggerMessage
                {
                    From = from,
                    IsMyPlayer = isMyPlayer,
                    BattlefieldBoard = battlefieldBoard,
                    ShardCount = shardCount,
                    ChangeShardCount = changeShardCount,
                    IsBattleLineAttack = isBattleLineAttack,
                    Trigger = trigger,
                    ProjectileData = projectileData,
                    Targets = targets,
                }
            );
            
            var d = timing["ResourceDisappearTime"];
            // Executions are handled in list order; each call receives d by reference and may move
            // it, so each execution is placed from the offset the previous one left.
            foreach (var e in execution.Executions)
            {
                MakeShotAndMerge(e, duel, ref d);
            }
            // The final value of d is not read; duration advances by trigger.Duration alone, e.g.
            // 2.0 gives a 2.0s shot.
            duration += trigger.Duration;
        }
    }
}
