using EvtaRel;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Shared builders for the messages that bring a card into a slot with its base HP and attack.
    /// </summary>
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
        /// The message carries base HP only; attack goes out in a separate message.
        /// </summary>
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

        /// <summary>
        /// This reads cardDesc.CardId, so cardDesc must be set before this is called.
        /// </summary>
        protected SetCharacterAttackMessage CreateSetCharacterAttackMessage()
        {
            SetCharacterAttackMessage msg = new SetCharacterAttackMessage();
            msg.CardID = this.cardDesc.CardId;
            msg.Attack = this.baseAttack;

            return msg;
        }

        /// <summary>
        /// This repeats the base HP as a standalone message, separate from the recruit message.
        /// </summary>
        protected SetCharacterHpMessage CreateSetCharacterHpMessage()
        {
            SetCharacterHpMessage msg = new SetCharacterHpMessage();
            msg.CardID = this.cardDesc.CardId;
            msg.Hp = this.baseHp;

            return msg;
        }
    }
}
