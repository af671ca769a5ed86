/*
 * Sets a character's shown attack with one message at the current duration.
 */
using ZenviRen.Presentation;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    class SetCharacterBaseAtkShot : PresentationShotBase
    {
        public SetCharacterBaseAtkShot(int cardID, int attack, int? modifeidAtk = null) : base()
        {
            this.messages.Add(this.duration, new SetCharacterAttackMessage { CardID = cardID, Attack = attack });

            // The floating bonus is queued only when modifeidAtk is given; with null, the attack
            // changes without a floating number.
            if (modifeidAtk.HasValue)
            {
                this.messages.Add(this.duration, new ShowCharacterFloatingMessage()
                {
                    CardID = cardID,
                    PowerBonus = modifeidAtk.Value
                });
            }
        }
    }
}
