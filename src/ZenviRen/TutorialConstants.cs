/*
 * Shared tutorial constants: text colours, a resource path prefix, the default localization
 * language, and string keys for preferences and tutorial names.
 */
using ZenviRen;
using ZenviRen.Localization;

namespace ZenviRen {
    public static class TutorialConstants {
        // Text Color Constants
        public static readonly string BUTTON_COLOR = "#FF1300";
        public static readonly string CARD_COLOR = "#005EE6";

        // File Path Constants
        public static readonly string TUTORIAL_PREFIX = "TutorialMsg/";

        public static readonly Language DEFAULT_LANGUAGE = Language.Korean;

        public static readonly string ENABLE_ATTENDANCECHECK = "EnableAttendanceCheck";

        public static readonly string CAMPAIGN_100002_CLEAR = "Campaign_NotCleared";

        public static readonly string SHOW_BACKBUTTON_KEY = "Introduce_DeckEditor";
        public static readonly string CLEAR_SHOPTUTORIAL_HARDCODED = "Get_AdvancedCardPack";

        public static readonly string SHOP_COMPLETE_PREF = "ShopTutorialComplete";

        // PvP Tutorial Marker
        public static readonly string PVP_TUTORIAL_MARKER = "PvpTutorialStarted";
    }
}
