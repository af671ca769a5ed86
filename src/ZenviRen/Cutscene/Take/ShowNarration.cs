/*
 * Queues a shot that shows Text as narration at Location in Color, translated with the user's name
 * when played, then a hold so the cutscene waits there.
 */
using EvtaRel;
using Newtonsoft.Json;
using Melvezo;
using UnityEngine;

namespace ZenviRen.Cutscene.Take
{
    public class ShowNarration : TakeBase
    {
        [JsonProperty]
        public LocalizableText Text;
        [JsonProperty]
        public string Location;
        [JsonProperty]
        public string Color;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(() =>
            {
                dialogue.ShowNarration(Location, GetTranslatedText(Text.LocalizeKey, controller.GetUserName()), Color);
            });
            controller.AddHold();
        }

        /// <summary>
        /// Reports Text as the sole localizable entry of this take.
        /// </summary>
        public override LocalizableText[] GetLocalizables()
        {
            return new[]{Text};
        }
    }
}
