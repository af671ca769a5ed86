/*
 * Turns one gradient effect on a character on or off with a single message.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class SetCharacterGradientShot : PresentationShotBase
    {
        /// <summary>
        /// gradientType is the engine's number for Character.GradientType.
        /// </summary>
        public SetCharacterGradientShot(int cardID, int gradientType, bool isTurnOn)
        {
            // The cast has no range check, so any int reaches the message unchanged.
            messages.Add(duration, new SetCharacterGradientMessage { CardID = cardID, GradientType = (Character.GradientType)gradientType, IsTurnOn = isTurnOn });
        }
    };
}
