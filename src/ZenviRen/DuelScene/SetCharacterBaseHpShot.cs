/*
 * Sets a character's shown HP with one message at the current duration.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    class SetCharacterBaseHpShot : PresentationShotBase
    {
        public SetCharacterBaseHpShot(int cardID, int hp) : base()
        {
            this.messages.Add(this.duration, new SetCharacterHpMessage { CardID = cardID, Hp = hp });
        }
    }
}
