/*
 * Marker element with no data; its presence sets Tutorial.OpenRatingPopup to true.
 */
using System;
using Newtonsoft.Json;

namespace ZenviRen {
    public class OpenRatingPopup : TutorialElementBase {

        public OpenRatingPopup() {
            this.Type = TutorialElementBase.TutorialElementType.OpenRatingPopup;
        }
    }
}
