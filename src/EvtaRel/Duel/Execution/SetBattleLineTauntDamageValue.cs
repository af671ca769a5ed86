/*
 * Replaces the damage table on a character's battle-line taunt condition. Execute finds the
 * character by cardId, looks up the condition by conditionId, and assigns damageList only when
 * that condition is a BattleLineTauntCondition; any other condition type is left untouched.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// 戦闘ラインに在席しているキャラクターの数で与えるダメージが増減するコンディションのダメージ量
    /// </summary>
    public class SetBattleLineTauntDamageValue : ExecutionBase
    {
        [JsonProperty]
        private readonly int conditionId;
        [JsonProperty]
        private readonly int cardId;
        [JsonProperty]
        private readonly List<KeyValuePair<int, int>> damageList;

        /// <summary>
        /// JsonConstructor makes Json.NET rebuild this execution through this constructor, matching
        /// JSON properties to the parameter names.
        /// </summary>
        [JsonConstructor]
        public SetBattleLineTauntDamageValue(int conditionId, int cardId, List<KeyValuePair<int, int>> damageList)
        {
            this.conditionId = conditionId;
            this.cardId = cardId;
            this.damageList = damageList;
        }

        /// <summary>
        /// ダメージ量の設定
        /// </summary>
        public override void Execute(Duel duel)
        {
            var character = duel.Battlefield.FindCharacter(cardId);
            var battleLineTauntCondition = character.FindConditionById(conditionId) as BattleLineTauntCondition;
            if (battleLineTauntCondition != null)
            {
                battleLineTauntCondition.DamageList = damageList;
            }
        }
    }
}
