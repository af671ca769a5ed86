/*
 * Updates a reflection condition on a character. Execute finds the character by targetCardId,
 * looks up conditionId on it, and, when that is a ReflectionCondition, overwrites its AttackerId
 * and SavedDamage. A missing character or a condition of another type leaves everything unchanged.
 */
using Newtonsoft.Json;
namespace EvtaRel.Duel.Execution
{
    // 反射コンディションの情報の更新
    public class SetReflectionConditionValue : ExecutionBase
    {
        [JsonProperty]
        private readonly int targetCardId;
        [JsonProperty]
        private readonly int conditionId;
        [JsonProperty]
        private readonly int? attackerId;
        [JsonProperty]
        private readonly int damage;

        /// <summary>
        /// Because of the defaults, a call with only the two IDs clears the stored attacker to null
        /// and sets the saved damage to 0.
        /// </summary>
        [JsonConstructor]
        public SetReflectionConditionValue(int targetCardId, int conditionId, int? attackerId = null, int damage = 0)
        {
            this.targetCardId = targetCardId;
            this.conditionId = conditionId;
            this.attackerId = attackerId;
            this.damage = damage;
        }

        // 反射コンディションの基本の情報を更新する
        public override void Execute(Duel duel)
        {
            Character character = duel.Battlefield.FindCharacter(targetCardId);

            if (character != null)
            {
                Condition condition = character.FindConditionById(conditionId);
                ReflectionCondition reflectionCondition = condition as ReflectionCondition;

                // 反射コンディションの基本の情報を更新する
                if (reflectionCondition != null)
                {
                    reflectionCondition.AttackerId = attackerId;
                    reflectionCondition.SavedDamage = damage;
                }
            }
        }
    }
}
