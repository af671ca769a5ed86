/*
 * Puts a trigger start effect in front of the standard character combat shot and makes the targets
 * blink on hit. The start effect is queued at the current duration. The running duration is then
 * advanced by the trigger's "AttackStartTime" before the combat data is applied.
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
    /// 트리거 연출 + 캐릭터 전투 연출
    /// </summary>
    public class CharacterCombatToCharacterTriggerShot : CombatTriggerShotBase
    {
        public CharacterCombatToCharacterTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
            : base(from, targets, hitBlink: true)
        {
            messages.Add(duration, new TriggerStartEffect { From = from, Trigger = trigger });
            duration += trigger.TriggerTiming["AttackStartTime"];
        }

        protected override CombatPresentationData GetCombatPresentationData()
        {
            // Character combat data drives this attack, unlike the leader-based trigger shots.
            return GetData(CombatDataType.Character);
        }
    }
}
