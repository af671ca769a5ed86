/*
 * Queues a fade-out shot to a colour and alpha, taking its duration from the shared presentation
 * data unless custom timing is enabled.
 */
using static ZenviRen.Data.DB;
using Melvezo;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene.Take
{
    public class FadeOut : TakeBase
    {
        [JsonProperty]
        public string Color;
        [JsonProperty]
        public float Alpha;
        [JsonProperty]
        public bool IsTransition;
        [JsonProperty]
        public bool PlayParallel;
        [JsonProperty]
        public bool UseCustom;
        [JsonProperty]
        public float CustomDuration;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            // When UseCustom is false, black and the default duration are used, so Color and
            // CustomDuration from the data are ignored.
            if (!UseCustom)
            {
                Color = "#000000";
            }

            controller.AddShot(() => { dialogue.FadeOut(Color, !UseCustom ? CutsceneDataRepository.PresentationData.FadeOutDuration : CustomDuration, Alpha, IsTransition, PlayParallel); });
        }
    }
}
