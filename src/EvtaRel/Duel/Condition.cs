/*
 * Forms the abstract base for conditions placed on a character. It holds the source card id, the
 * condition id, an optional duration and a turn counter. It gives each duel event a virtual hook
 * that returns the list of executions that event causes. Each default hook returns a new empty
 * list, so subclasses override only the events they react to. Every hook receives the duel and the
 * id used to look up the character the condition acts on.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    public abstract class Condition : System.ICloneable
    {
        public readonly int SourceCardId;
        public readonly int ConditionId;
        /// <summary>
        /// This value is nullable, and several subclasses pass null; this class only stores it.
        /// </summary>
        public readonly int? Duration;
        /// <summary>
        /// Starts at 0 in the constructor. This class never changes it, and the Clone overrides
        /// that keep it set it on the copy themselves.
        /// </summary>
        public int ElapsedTurn { get; set; }

        /// <summary>
        /// Each subclass returns a new instance of its own type. Through ICloneable the result is
        /// typed as object and must be cast by callers.
        /// </summary>
        public abstract object Clone();

        [JsonConstructor]
        protected Condition(int sourceCardId, int conditionId, int? duration = null)
        {
            SourceCardId = sourceCardId;
            ConditionId = conditionId;
            Duration = duration;
            ElapsedTurn = 0;
        }

        /// <summary>
        /// 効果発動。 主にイベントトリガー型向け
        /// </summary>
        public virtual List<IExecution> ProcessAddCondition(Duel duel, int id)
        {
            return new List<IExecution>();
        }

        /// <summary>
        /// ターン終了直後発動。 主に継続バフ効果
        /// </summary>
        public virtual List<IExecution> ProcessEndTurnBeginPhase(Duel duel, int id)
        {
            return new List<IExecution>();
        }

        /// <summary>
        /// キャラ移動時発動
        /// </summary>
        public virtual List<IExecution> ProcessMoveCharacter(Duel duel, int id, SlotEnum targetSlotEnum)
        {
            return new List<IExecution>();
        }

        /// <summary>
        /// 自分が攻撃を成功させると発動
        /// </summary>
        public virtual List<IExecution> ProcessMatched(Duel duel, int id)
        {
            return new List<IExecution>();
        }

        /// <summary>
        /// バフなど削除時発動
        /// </summary>
        public virtual List<IExecution> ProcessRemoveCondition(Duel duel, int id)
        {
            return new List<IExecution>();
        }

        public virtual List<IExecution> ProcessRemoveTriggerCondition(Duel duel, int id)
        {
            // Returns an empty list, like the other default hooks.
            return new List<IExecution>();
        }


        /// <summary>
        /// キャラが攻撃を受ける時、攻撃対象キャラクターが発動
        /// </summary>
        public virtual List<IExecution> ProcessAttacked(Duel duel, int id, int? attackerId, AttackedType attackedType, ref int damage)
        {
            // damage is passed by ref so an override can change the damage the caller goes on to
            // use; ShieldCondition sets it to 0. The default leaves it untouched.
            return new List<IExecution>();
        }

        /// <summary>
        /// Condition持続回復時発動
        /// </summary>
        public virtual List<IExecution> ProcessRecoverCondition(Duel duel, int id)
        {
            return new List<IExecution>();
        }

    }
}
