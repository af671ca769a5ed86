/*
 * Shots that take things off the duel display: a character, a character condition, an area
 * condition, a slot condition, one library card and a used-zone card. Each queues its message at
 * the shot's current duration and adds no time. Area-condition removal also re-sends the attack of
 * every character on the battlefield.
 */
using EvtaRel;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class RemoveCharacterShot : PresentationShotBase
    {
        /// <summary> 引数付きコンストラクタ </summary>
        public RemoveCharacterShot(int cardID, SlotEnum slotEnum) : base()
        {
            this.messages.Add(this.duration, new RemoveCharacterMessage
            {
                CardID = cardID,
                SlotEnum = slotEnum
            });
        }
    }

    public class RemoveConditionShot : PresentationShotBase
    {
        /// <summary> 引数付きコンストラクタ </summary>
        public RemoveConditionShot(int cardId, int conditionId) : base()
        {
            this.messages.Add(this.duration, new RemoveCharacterConditionMessage
            {
                CardID = cardId,
                ConditionId = conditionId,
            });
        }
    }

    public class RemoveAreaConditionShot : PresentationShotBase
    {
        /// <summary>
        /// Removes the area condition, then shows every character's attack as it is without it.
        /// </summary>
        public RemoveAreaConditionShot(EvtaRel.Duel.Duel duel, int conditionId) : base()
        {
            // The removal message is queued before the attack updates, and all of them share one
            // time point.
            this.messages.Add(this.duration, new RemoveArenaConditionMessage { ConditionID = conditionId });
            // Attack is read from the duel while the shot is constructed, so the shown values are
            // what GetAttack returns at that moment, not at play time.
            foreach (var slot in duel.Battlefield.GetCharacterSlots())
            {
                AddCharacterAttackMessage(slot, slot.GetCharacter());
            }
        }

        private void AddCharacterAttackMessage(EvtaRel.Duel.Slot slot, EvtaRel.Duel.Character character)
        {
            this.messages.Add(this.duration, new SetCharacterAttackMessage()
            {
                CardID = character.CardId,
                Attack = character.GetAttack(),
            });
            return;
        }
    }

    public class RemoveSlotConditionShot : PresentationShotBase
    {
        public RemoveSlotConditionShot(
            SlotEnum slotEnum,
            int conditionId
            ) : base()
        {
            this.messages.Add(this.duration, new RemoveSlotConditionMessage()
            {
                SlotEnum = slotEnum,
                ConditionId = conditionId,
            });
        }
    }

    /// <summary>
    /// The card leaves the library: the shown library of its player gets one card fewer than it
    /// has when the shot is built.
    /// </summary>
    class RemoveLibraryCardShot : PresentationShotBase
    {
        public RemoveLibraryCardShot(EvtaRel.PlayerNo playerNo, CardDesc cardDesc) : base()
        {
            // The shown library count comes from the battlefield module found through the game
            // system, not from the duel.
            var battlefield = Melvezo.GameSystem.FindModule<BattlefieldModule>();
            // Any player number other than the module's own player is taken as the opponent.
            var library = playerNo == battlefield.MyPlayerNo ? battlefield.MyLibrary : battlefield.OpponentLibrary;
            // The count is read before the card leaves, so one is subtracted; a shown library of
            // 20 yields a message count of 19.
            this.messages.Add(this.duration, new UpdateLibraryMessage { Player = playerNo, Count = library.GetLibraryCount() - 1 });
        }
    }

    public class RemoveUsedZoneCardShot : PresentationShotBase
    {
        public RemoveUsedZoneCardShot(EvtaRel.PlayerNo playerNo, int cardId) : base()
        {
            this.messages.Add(this.duration, new RemoveUsedZoneCardMessage
            {
                Player = playerNo,
                CardID = cardId,
            });
        }
    }
}
