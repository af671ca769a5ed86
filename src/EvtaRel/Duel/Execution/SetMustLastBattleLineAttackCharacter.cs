/*
 * Stores a card name in the duel's MustLastBattleLineAttack, marking which character must attack
 * the rear of the opposing battle line. The name is assigned as given, with no lookup against
 * cards on the battlefield.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// 相手の戦闘ラインの最後尾を攻撃しなければならないキャラクターのカード名を設定する
    /// </summary>
    class SetMustLastBattleLineAttackCharacter : ExecutionBase
    {
        /// <summary> カード名 </summary>
        [JsonProperty]
        private readonly string cardName;

        [JsonConstructor]
        public SetMustLastBattleLineAttackCharacter(string cardName)
        {
            this.cardName = cardName;
        }

        /// <summary>
        /// カード名の設定
        /// </summary>
        public override void Execute(Duel duel)
        {
            duel.MustLastBattleLineAttack = cardName;
        }
    }
}
