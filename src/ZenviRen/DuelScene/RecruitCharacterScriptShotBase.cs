/*
 * Shared base for recruit shots. The constructor works out the card's base HP and attack once.
 * Subclasses then call GetAppear and AddRecruitMessages to queue the appear, attack and HP
 * messages at the current duration, and after that add their own time. The recruit message carries
 * HP but not attack, so the attack always travels as a separate message.
 */
using EvtaRel;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    public class RecruitCharacterScriptShotBase : PresentationShotBase
    {
        /// <summary> 登場させるカード </summary>
        private CardDesc cardDesc;
        /// <summary> 基礎HP </summary>
        private int baseHp;
        /// <summary> 基礎攻撃力 </summary>
        private int baseAttack;
        /// <summary> セットする枠 </summary>
       private SlotEnum slotEnum;

        /// <summary>
        /// Base HP and attack are those of the card as it enters (its level, no conditions).
        /// </summary>
        protected RecruitCharacterScriptShotBase(EvtaRel.Duel.Duel duel, SlotEnum slotEnum, CardDesc cardDesc)
        {
            this.slotEnum = slotEnum;
            this.cardDesc = cardDesc;
            // The character is a local used only to read HP and attack and is not stored; it is
            // built with the duel's card factory and enhancement table, so enhancements count
            // toward the base values.
            var character = new EvtaRel.Duel.Character(cardDesc, duel.CardFactory.GetCardData(cardDesc), duel.CardEnhanceTable.EnhanceTable);
            this.baseHp = character.GetHp();
            this.baseAttack = character.GetAttack();
        }

        /// <summary>
        /// The card's appear, its HP and its attack, all at the current time.
        /// </summary>
        protected void AddRecruitMessages(CharacterAppear presData, bool playSound)
        {
            // All three messages share the current duration, so they mark the same moment; the
            // callers in this document add time only after this call.
            messages.Add(duration, CreateRecruitCharacterMessage(presData, playSound));
            messages.Add(duration, CreateSetCharacterAttackMessage());
            messages.Add(duration, CreateSetCharacterHpMessage());
        }

        protected static CharacterAppear GetAppear(CardDesc cardDesc)
        {
            // Presentation data is looked up by card name, so cards that share a name share one
            // appear.
            return DB.CardDataRepository.GetCardPresentationData(cardDesc.Name).Common.Appear;
        }

        protected RecruitCharacterMessage CreateRecruitCharacterMessage(
            CharacterAppear presData,
            bool playSound)
        {
            RecruitCharacterMessage msg = new RecruitCharacterMessage();
            msg.SlotEnum = this.slotEnum;
            msg.PresentationData = presData;
            msg.CardToRecruit = this.cardDesc;
            msg.Hp = this.baseHp;
            msg.PlaySound = playSound;
            return msg;
        }

        protected SetCharacterAttackMessage CreateSetCharacterAttackMessage()
        {
            SetCharacterAttackMessage msg = new SetCharacterAttackMessage();
            msg.CardID = this.cardDesc.CardId;
            msg.Attack = this.baseAttack;

            return msg;
        }

        protected SetCharacterHpMessage CreateSetCharacterHpMessage()
        {
            SetCharacterHpMessage msg = new SetCharacterHpMessage();
            msg.CardID = this.cardDesc.CardId;
            msg.Hp = this.baseHp;

            return msg;
        }
    }
}
