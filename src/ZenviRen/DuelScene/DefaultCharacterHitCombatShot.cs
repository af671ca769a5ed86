using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Character hit reaction added by CreateHitMessage.
    /// </summary>
    public class DefaultCharacterHitCombatShot : PresentationShotBase
    {
        /// <summary>
        /// The defender takes the hit with the combat's hit data (null when the data says to use
        /// the default hit).
        /// </summary>
        public DefaultCharacterHitCombatShot(ZenviRen.Data.CombatPresentationData data, CombatTargetData defender)
        {
            messages.Add(duration, new HitCharacterMessage
            {
                CardID = defender.CardID,
                Damage = defender.Damage,
                PresentationData = data.UseDefaultHitData ? null : data.HitData,
            });
        }

    }
}
