/*
 * Immutable result of one damage calculation: the HP left after subtraction, the damage amount,
 * and the executions produced by shields. The JsonConstructor lets Newtonsoft.Json fill the
 * readonly fields by matching parameter names, so the parameter order can differ from the field
 * order.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel
{
    /// <summary>
    /// 計算されたダメージ
    /// </summary>
    public class DuelCalculatedDamage
    {
        /// <summary>
        /// 減算後の体力
        /// </summary>
        public readonly int resultHp;
        /// <summary>
        /// ダメージ
        /// </summary>
        public readonly int damage;
        /// <summary>
        /// シールドによる処理内容
        /// </summary>
        public readonly List<IExecution> shieldExecutions;

        [JsonConstructor]
        public DuelCalculatedDamage(int resultHp, List<IExecution> shieldExecutions, int damage)
        {
            this.resultHp = resultHp;
            this.damage = damage;
            this.shieldExecutions = shieldExecutions;
        }
    }
}
