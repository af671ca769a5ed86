/*
 * Holds one combat shot between one attacker and one defender, and schedules presentation messages
 * on the shot's timeline by start time. Subclasses call the protected Create helpers to add melee,
 * range, projectile, start-effect and hit messages. The hit helper merges a leader or character
 * hit shot and then queues an advance-complete message at the same time. SetBattleLog and
 * SetFinalAttackFlag return the same instance so they can be chained. IsFinalAttack is read when
 * CreateHitMessage runs, so the flag must be set before then.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public abstract class CombatShotBase : PresentationShotBase
    {
        protected readonly CombatTargetData Attacker;

        protected readonly CombatTargetData Defender;

        protected readonly CombatPresentationData Data;

        /// <summary>
        /// The hit offset that the base GetHitTiming reports. Subclasses assign it or override
        /// GetHitTiming.
        /// </summary>
        protected float OnHitStart { get; set; }

        protected float OnReturnEnd { get; set; }

        /// <summary>
        /// Only the leader hit shot receives this flag; character hits ignore it.
        /// </summary>
        protected bool IsFinalAttack { get; set; }

        protected bool UseStartBlink { get; set; }

        protected CombatShotBase(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
        {
            Data = data;
            Attacker = attacker;
            Defender = defender;
            // 전투 연출은 기본적으로 공격자 점멸로 시작한다
            UseStartBlink = true;
        }

        protected virtual void CreateMeleeAttackMessage(float duration)
        {
            messages.Add(duration, new CharacterMeleeAttackMessage
            {
                CardID = Attacker.CardID,
                PresentationData = Data.MeleeAttackData,
                TargetSlotEnum =  Defender.SlotEnum,
                ShowRedBlink = Defender.PlayRedBlink
            });
        }

        protected virtual void CreateRangeAttackMessage(float duration)
        {
            messages.Add(duration, new CharacterRangeAttackMessage
            {
                CardID = Attacker.CardID,
                PresentationData = Data.RangeAttackData,
                TargetSlotEnum = Defender.SlotEnum,
            });
        }

        protected virtual void CreateProjectileMessage(float duration, string pivotName)
        {
            // A pivot name missing from Data.Prefab gives a null pivot instead of a failed lookup.
            var pivot = !Data.Prefab.ContainsKey(pivotName) ? null : Data.Prefab[pivotName];
            messages.Add(duration, new FireCombatProjectileMessage
            {
                Attacker = Attacker,
                TargetPosition = Defender.GetCenterPosition(),
                ProjectileData = Data.ProjectileData,
                Pivot = pivot,
            });
        }

        protected void CreateHitMessage(float duration)
        {
            // Holds only Defender, so the loop runs exactly once.
            var defenders = new List<CombatTargetData> {Defender};
            foreach (var defender in defenders)
            {
                // A leader defender gets a leader hit carrying IsFinalAttack; any other defender
                // gets a character hit built from Data.
                PresentationShotBase child = defender.IsLeader
                    ? new DefaultLeaderHitCombatShot(Defender, IsFinalAttack)
                    : new DefaultCharacterHitCombatShot(Data, defender);
                Merge(child, duration);
                // Queued at the same time as the merged hit, so advance completion lines up with
                // the hit start.
                messages.Add(duration, new CombatAdvanceComplete());
            }
        }

        /// <summary>
        /// Queued at time 0 so the start effect plays when the shot begins; UseStartBlink is not
        /// checked here.
        /// </summary>
        protected void CreateStartBlinkMessage()
        {
            messages.Add(0f, new CombatStartEffect
            {
                From = Attacker.GetSlot(),
                Data = Data
            });
        }

        /// <summary>
        /// CombatTriggerShotBase adds this offset to its running duration to time each defender's
        /// OnHitTiming callback.
        /// </summary>
        public virtual float GetHitTiming()
        {
            return OnHitStart;
        }

        public CombatShotBase SetBattleLog()
        {
            var attackerName = Attacker.Name;
            var defenderName = Defender.Name;
            var report = BattleLogFactory.AttackAlone(attackerName, defenderName);
            messages.Add(0, new ShowBattleLog(report));
            // HP is the value after combat, so zero or less means knocked out. For example, Hp 0
            // queues two log lines at time 0 and Hp 3 queues one.
            if (Defender.Hp <= 0)
            {
                var condition = BattleLogFactory.KnockOut(Defender.Name);
                messages.Add(0, new ShowBattleLog(condition));
            }

            return this;
        }

        public CombatShotBase SetFinalAttackFlag(bool flag)
        {
            IsFinalAttack = flag;
            return this;
        }
    }
}
