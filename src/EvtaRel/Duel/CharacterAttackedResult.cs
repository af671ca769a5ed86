/*
 * Records a single attack taken by a character: how it was attacked, the attacker's id if there is
 * one, and the damage, with IsChecked as the only part that can change.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    public class CharacterAttackedResult
    {
        /// <summary>
        /// Type is written to JSON as the enum member's name rather than its number.
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public readonly AttackedType Type;
        public readonly int? AttackerId;
        public readonly int Damage;

        public bool IsChecked { get; set; }

        [JsonConstructor]
        public CharacterAttackedResult(AttackedType type, int? attackerId, int damage, bool isChecked = false)
        {
            Type = type;
            AttackerId = attackerId;
            Damage = damage;
            IsChecked = isChecked;
        }

    }
}
