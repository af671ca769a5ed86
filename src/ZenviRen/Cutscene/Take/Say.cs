/*
 * Turns a Say take into shots that open speech bubbles, keep them up for a hold or a timed wait,
 * and close them. One speech is shown page by page, with its translated text split on '|'; several
 * speeches open and close together as a single page. The timed wait raises the controller's
 * playing-shot count and gives the tween keeper a delayed call that lowers it again.
 */
using DG.Tweening;
using IxmeZa;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Collections.Generic;

namespace ZenviRen.Cutscene.Take
{
    public class Say : TakeBase
    {
        [JsonProperty]public List<Speech> Speeches;
        [JsonProperty]public float Duration;

        /// <summary>
        /// Any count other than 1, including 0, takes the multiple-speaker path; null Speeches
        /// throws here.
        /// </summary>
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            switch (Speeches.Count)
            {
                case 1:
                    CreateSingleSpeaker(controller, dialogue);
                    break;
                default:
                    CreateMultipleSpeaker(controller, dialogue);
                    break;
            }
        }

        private void CreateSingleSpeaker(CutsceneController controller, DialogueBase dialogue)
        {
            Speech speech = Speeches.First();
            // Translated once, at shot creation. With "A|B" and Duration 2 the result is six
            // shots: open A, wait, close A, open B, wait, close B.
            string text = GetTranslatedText(speech.LocalizeKey, controller.GetUserName());
            string[] pages = text.Split('|');
            foreach (var page in pages)
            {
                // Each lambda captures its own copy of page, so every shot shows its own page. The second
                // action skips the text animation.
                controller.AddShot(() => { dialogue.OpenSpeechBubble(speech.Speaker, page); }, () => { dialogue.SkipTextAnimation(speech.Speaker); });

                // Zero or negative Duration queues a hold instead of a timed wait.
                if (Duration <= 0f)
                {
                    controller.AddHold();
                }
                else
                {
                    controller.AddShot(() =>
                    {
                        // The increase is paired with the delayed decrease, so the count returns
                        // to its earlier value once Duration has passed.
                        CutsceneController.IncreasePlayingShotCount();
                        var delay = Duration;
                        var tween = DOVirtualEx.DelayedCallFix(delay, CutsceneController.DecreasePlayingShotCount);
                        controller.AddToTweenKeeper(tween);
                    });
                }

                controller.AddShot(() => { dialogue.CloseSpeechBubble(speech.Speaker); });
            }
        }

        private void CreateMultipleSpeaker(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(() =>
            {
                foreach (var speech in Speeches)
                {
                    // Here translation happens when the shot runs, and the text is not split into
                    // pages.
                    dialogue.OpenSpeechBubble(speech.Speaker, GetTranslatedText(speech.LocalizeKey, controller.GetUserName()));
                }
            }, () =>
            {
                foreach (var speech in Speeches)
                    dialogue.SkipTextAnimation(speech.Speaker);
            });

            if (Duration <= 0f)
            {
                controller.AddHold();
            }
            else
            {
                controller.AddShot(() =>
                {
                    CutsceneController.IncreasePlayingShotCount();
                    var delay = Duration;
                    var tween = DOVirtualEx.DelayedCallFix(delay, CutsceneController.DecreasePlayingShotCount);
                    controller.AddToTweenKeeper(tween);
                });
            }

            controller.AddShot(() =>
            {
                foreach (var speech in Speeches)
                {
                    dialogue.CloseSpeechBubble(speech.Speaker);
                }
            });
        }

        public override LocalizableText[] GetLocalizables()
        {
            // One entry per speech, in order.
            var texts = new LocalizableText[Speeches.Count];
            for (int i = 0; i < Speeches.Count; ++i)
            {
                texts[i] = Speeches[i];
            }

            return texts;
        }
    }
}
