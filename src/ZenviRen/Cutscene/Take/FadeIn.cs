/*
 * Queues a fade-in shot whose duration comes from the shared presentation data unless custom
 * timing is set.
 */
using static ZenviRen.Data.DB;
using Melvezo;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene.Take
{
    public class FadeIn : TakeBase
    {
        [JsonProperty]
        public bool PlayParallel;
        [JsonProperty]
        public bool StartBlack;
        [JsonProperty]
        public bool UseCustom;
        [JsonProperty]
        public float CustomDuration;
        [JsonProperty]
        public string Color;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            // Without custom settings the stored Color field is overwritten with black, so a
            // colour given in the data only takes effect when UseCustom is true.
            if (!UseCustom)
            {
                Color = "#000000";
            }

            var duration = !UseCustom ? CutsceneDataRepository.PresentationData.FadeInDuration : CustomDuration;
            controller.AddShot(() => {dialogue.FadeIn(duration, PlayParallel, StartBlack, Color); });
        }
    }
}
