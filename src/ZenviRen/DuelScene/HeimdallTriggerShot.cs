/*
 * Builds the Heimdall trigger shot: the start effect and a Heimdall message with shard counts,
 * board, targets and spike state are queued together, and the shot lasts GetResourceStartTime.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    public class HeimdallTriggerShot : TriggerShotBase
    {
        public HeimdallTriggerShot(
            TriggerPresentationData trigger,
            Slot from,
            List<Slot> targets,
            int shardCount,
            int changeShardCount,
            bool isBattleLineAttack,
            BattlefieldBoard hud)
        {
            // The spike state is copied from the BattlefieldModule when the shot is built, not
            // when the message plays.
            var blm = Melvezo.GameSystem.FindModule<BattlefieldModule>();
            messages.Add(duration, new TriggerStartEffect()
            {
                From = from,
                Trigger = trigger,
            });

            // IsMyPlayer is not set here, so the message keeps its default of false.
            messages.Add(duration, new HeimdallTriggerMessage() 
            {
                From = from,
                Trigger = trigger,
                ShardCount = shardCount,
                ChangeShardCount = changeShardCount,
                IsBattleLineAttack = isBattleLineAttack,
                BattlefieldBoard = hud,
                Targets = targets,
                IsSpikeBroken = blm.IsSpikeBroken,
            });

            duration += trigger.TriggerTiming["GetResourceStartTime"];
        }
    }
}
