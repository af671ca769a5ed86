using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// No members are declared here, so it adds nothing to PresentationShotBase.
    /// </summary>
    class SetCharacterHpShot : PresentationShotBase
    {
        /// <summary>
        /// Sets the character's shown HP to resultHp; modifiedHp and hasFloatingMessage describe
        /// the change for a floating number.
        /// </summary>
        public SetCharacterHpShot(int cardId, int resultHp, int modifiedHp, bool hasFloatingMessage)
        {
            messages.Add(duration, new SetCharacterHpMessage { CardID = cardId, Hp = resultHp });
            if (hasFloatingMessage)
            {
                messages.Add(duration, new ShowCharacterFloatingMessage { CardID = cardId, LifeBonus = modifiedHp });
            }
        }
};
}
