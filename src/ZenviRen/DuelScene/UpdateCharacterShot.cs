using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Sets a character shown on the board to the given state: max HP, HP and attack.
    /// </summary>
    public class UpdateCharacterShot : PresentationShotBase
    {
        public UpdateCharacterShot(Duel duel, SlotEnum slotEnum, EvtaRel.Duel.Character character)
        {
            messages.Add(duration, new SetCharacterHpMaxMessage { CardID = character.CardId, Hp = character.MaxHP });
            messages.Add(duration, new SetCharacterHpMessage { CardID = character.CardId, Hp = character.GetHp() });
            messages.Add(duration, new SetCharacterAttackMessage { CardID = character.CardId, Attack = character.GetAttack() });
        }
    };
}
