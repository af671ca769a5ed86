/*
 * Common base of every tutorial element, deserialized with Newtonsoft.Json; Type is marked
 * JsonIgnore, so each subclass constructor sets it instead.
 */
using System;
using Newtonsoft.Json;

namespace ZenviRen {
    public abstract class TutorialElementBase : IParsable {
        [JsonIgnore]
        public TutorialElementType Type;

        public enum TutorialElementType {
            Description,
            StartingScene,
            Prerequisite,
            Funnel,
            OpenRatingPopup,
            Repeat,
            Highlight,
            Message,
            WaitForActive,
            WaitForInactive,
            Say,
            SetInputBlock,
            ShowStarterDeck,
            WaitShopLoad,
            EnableAttendanceCheck,
            HomeMenuScroll,
            StartAIPracticeTutorial,
            ShopComplete,
            WaitMailReward,
            End,
        }
        
        /// <summary>
        /// Does nothing by default; Tutorial.Parse calls it only on queued activities, such as
        /// Highlight, which overrides it.
        /// </summary>
        public virtual void Parse() {
        }
    }
}
