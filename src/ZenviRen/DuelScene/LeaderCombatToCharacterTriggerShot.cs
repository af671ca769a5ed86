/*
 * Presents a leader's attack trigger against characters. The trigger start effect blinks the
 * targets, and the leader combat timeline supplies the hit timings. When the trigger defines a
 * "Hit" prefab, it is played on the defender at hit time in place of the defender's own effect.
 * Build also removes the first CombatStartEffect from the built message list, if there is one.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using System.Collections.Generic;
using System.Linq;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 솔로의 공격 트리거 발동 + 솔로의 대상인 캐릭터에 트리거 연출
    /// </summary>
    public partial class LeaderCombatToCharacterTriggerShot : CombatTriggerShotBase
    {
        /// <summary>
        /// Trigger prefabs keyed by role; only the "Hit" entry is read in this class.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, TriggerPrefab> Prefabs;

        public LeaderCombatToCharacterTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
            : base(from, targets, hitBlink: true)
        {
            Prefabs = trigger.TriggerPrefab;
            // Defender effect playback is turned off only when a Hit prefab exists; OnHitTiming
            // then plays that prefab instead.
            if (Prefabs.ContainsKey("Hit"))
            {
                // 언제 맞는지 알 수 없으니 타격 시간에 플레이하도록 처리합니다.
                foreach (var target in Defenders)
                {
                    target.SetPlayEffectFlag(false);
                }
            }
            messages.Add(duration, new TriggerStartEffect { From = from, Trigger = trigger, HitBlinkList = targets });
            duration += trigger.TriggerTiming["AttackStartTime"];
        }

        protected override CombatPresentationData GetCombatPresentationData()
        {
            return GetData(CombatDataType.Leader);
        }

        /// <summary>
        /// Takes a hit start time and a defender; if the trigger has no Hit prefab, nothing is
        /// queued.
        /// </summary>
        protected override void OnHitTiming(float startTime, CombatTargetData defender)
        {
            if (Prefabs.ContainsKey("Hit"))
            {
                PlayTriggerPrefab(startTime, defender, Prefabs["Hit"]);
            }
        }

        /// <summary>
        /// CombatStartEffect는 솔로의 정보를 없애기 때문에 제거합니다.
        /// </summary>
        public override float Build()
        {
            var ret = base.Build();

            // Scans the linked list from the front, where each node holds a time/message pair, and
            // removes only the first CombatStartEffect it finds. The value returned by base.Build
            // is kept, so this removal does not shorten the reported duration.
            var node = messages.First;
            while (node != null)
            {
                if (node.Value.Value is CombatStartEffect)
                {
                    messages.Remove(node);
                    break;
                }
                node = node.Next;
            }

            return ret;
        }
    }
}
