/*
 * Adds or removes one card ID in the effect card list of each area condition whose ConditionId
 * matches, as chosen by IsAdd. The Contains checks keep this path from adding an ID twice and make
 * removing an absent ID do nothing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace EvtaRel.Duel.Execution
{
    public class SetAreaConditionEffectCharacter : ExecutionBase
    {
        /// <summary> 参照するエリア在席条件のコンディションID </summary>
        [JsonProperty]
        public readonly int ConditionId;

        /// <summary> 参照する在席型の効果を付与するカードのID </summary>
        [JsonProperty]
        public readonly int CardId;

        /// <summary> 条件を追加するか（FALSEで削除する） </summary>
        [JsonProperty]
        public readonly bool IsAdd;
        /// <summary>
        /// The parameter isRegist becomes IsAdd: true adds CardId and false removes it.
        /// </summary>
        public SetAreaConditionEffectCharacter(int conditionId, int cardId, bool isRegist) { this.ConditionId = conditionId; this.CardId = cardId; this.IsAdd = isRegist; }

        /// <summary>
        /// 在席型の効果の追加・削除
        /// </summary>
        public override void Execute(Duel duel)
        {
            Battlefield battlefield = duel.Battlefield;
            // Every area condition is visited even after a match, so if several share the
            // ConditionId, each of them is updated.
            battlefield.ForeachAreaCondition(condition =>
            {
                // コンディション群から対象のコンディションを探す
                if (condition.ConditionId == ConditionId)
                {
                    // 条件を追加する場合
                    if (IsAdd)
                    {
                        // まだ存在しないカードIDなら在席型を追加する
                        if (condition.EffectCardList.Contains(CardId) == false)
                        {
                            condition.EffectCardList.Add(CardId);
                        }
                    }
                    else
                    {
                        // すでに存在するカードIDなら在席型をなくす
                        if (condition.EffectCardList.Contains(CardId))
                        {
                            condition.EffectCardList.Remove(CardId);
                        }
                    }

                }
            });
        }
    }
}
