/*
 * Sets a character's shown HP for a trigger, using the same message type as the base-HP shot.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    class SetCharacterHPbyTriggerShot : PresentationShotBase
    {
        public SetCharacterHPbyTriggerShot(int cardID, int hp) : base()
        {
            this.messages.Add(this.duration, new SetCharacterHpMessage { CardID = cardID, Hp = hp });
        }
    }
}
