/*
 * Tutorial activity that, when parsed, blocks input, then schedules a highlight on a UI target and
 * a localized message after Delay seconds. The target is either the Target path as given or, for
 * most special targets, one resolved by TutorialHelper from Target and SpecialValue. The message
 * gets the focus move duration as extra delay, so it follows the highlight's focus movement.
 */
using System;
using System.Collections.Generic;
using ZenviRen;
using static ZenviRen.Data.DB;
using Newtonsoft.Json;

namespace ZenviRen {
    public class Highlight : TutorialActivityBase, ILocalizable {

        [JsonProperty]
        public bool IsSpecialTarget;

        [JsonProperty]
        public SpecialTargets SpecialTarget;
        [JsonProperty]
        public string Target; // Transform Path
        [JsonProperty]
        public string SpecialValue;
        [JsonProperty]
        public string Msg;
        [JsonProperty]
        public LocalizableText Localizable;
        [JsonProperty]
        public float PositionY;

        /// <summary>
        /// Set from presentation data on each Parse and passed on as the message's AdditionalDelay.
        /// </summary>
        private float highlightDuration = 0;

        public override void Parse()
        {
            // Input is blocked at once, before the delayed highlight and message are dispatched.
            var cachedbit = new TutorialModule.InputBlockCall();

            cachedbit.IsBlock = true;
            cachedbit.Dispatch();

            // Update highlight wait time.
            this.highlightDuration = CutsceneDataRepository.PresentationData.FocusMoveDuration;

            // Defaults for a plain target: the Target path unchanged, no additional target, and no
            // input block while waiting.
            bool blockinput = false;
            string highlightTarget = Target, highlightAdditional = string.Empty;
            if (IsSpecialTarget)
            {
                switch (SpecialTarget)
                {
                    // These two keep Target as given and only turn on waiting with input blocked.
                    case SpecialTargets.ClickAnywhere:
                    case SpecialTargets.DailyQuestSelect:
                        blockinput = true;
                        break;
                    case SpecialTargets.FindCardInDeckEditor:
                    case SpecialTargets.FindCardInDeckList:
                    case SpecialTargets.FindLeaderInLeaderList:
                    case SpecialTargets.SpecialMissionStageSelect:
                    case SpecialTargets.CampaignStageSelect:
                    case SpecialTargets.SelectFirstDeck:
                    case SpecialTargets.LatestCampaignStageSelect:
                    case SpecialTargets.FindShopItem:
                        // Overwrites highlightTarget and highlightAdditional with what the helper
                        // derives from Target and SpecialValue.
                        var result = TutorialHelper.ParseHighlightTarget(SpecialTarget, Target, SpecialValue, out highlightTarget, out highlightAdditional);
                        break;
                    default:
                        // Reached only by an enum value with no case here, which aborts Parse
                        // after input was already blocked.
                        throw new ArgumentOutOfRangeException();
                }
            }

            var highlightData = new TutorialModule.HighlightCall();
            highlightData.Target = highlightTarget;
            highlightData.AdditionalTarget = highlightAdditional;
            highlightData.IsWait = true; // always wait
            highlightData.IsWaitInputBlock = blockinput;
            highlightData.DelayedDispatch(Delay);

            // Throws NullReferenceException if Localizable is null; both calls share Delay, and
            // the message is further offset by highlightDuration.
            var message = LocalizationDataRepository.TranslateText(this.Localizable.LocalizeKey);
            var call = new TutorialModule.MessageCall();
            call.Text = message;
            call.PositionY = PositionY;
            call.AdditionalDelay = highlightDuration;
            call.DelayedDispatch(Delay);
        }
        
        public enum SpecialTargets {
            ClickAnywhere,
            FindCardInDeckEditor,
            FindCardInDeckList,
            FindLeaderInLeaderList,
            SpecialMissionStageSelect,
            CampaignStageSelect,
            DailyQuestSelect,
            SelectFirstDeck,
            LatestCampaignStageSelect,
            FindShopItem,
        }

        /// <summary>
        /// Returns a one-item list holding Localizable, even when it is null.
        /// </summary>
        public List<LocalizableText> GetLocalizableTexts()
        {
            var list = new List<LocalizableText>();
            list.Add(Localizable);
            return list;
        }
    }
}
