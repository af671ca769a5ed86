/*
 * Per-character states serialized to JSON by name through StringEnumConverter. Values run from 0
 * to 22 without [Flags], so members are separate states, not bits to OR together. Because JSON
 * stores names, renaming a member changes the serialized text, while appending a member does not.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum CharacterFlag
    {
        ProcessMyLeaderAbility,
        CharacterAbility,
        JustEntered,
        Combat,
        CanNotMove,
        CanNotAttack,
        CanNotCounterAttack,
        CanNotMatch,
        CanNotTrigger,
        Immortal,
        Moved,
        BeforeIndex,
        AfterIndex,
        Unbeatable,
        BattleLineTwice,
        Armadillo,

        BattleLineAttack,
        ChargeAfterBattleLineAttack,
        JustSlotEntered,
        ExileAfterKnockOut,
        ProcessOpponentLeaderAbility,
        Poison,
        JustTransform,
    }
}
