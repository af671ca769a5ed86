/*
 * Holds the shared string keys and defaults for cutscenes: the ETC element keys that Show maps to
 * battlefield UI parts, the dim wildcard, a duration name, the localization key prefix and the
 * default language. Every member is an expression-bodied property, so each read returns the same
 * literal.
 */
using Melvezo;
using ZenviRen.Localization;

namespace ZenviRen.Cutscene
{
    public static class CutsceneValues
    {
        public static string CacheDurationCaringType => "CutsceneCacheDurationCaringType";

        public static string MyLeaderKey => "MyLeader";

        public static string OpponentLeaderKey => "OpponentLeader";

        public static string MyHUDKey => "MyHUD";

        public static string MyEffectHUDKey => "MyEffectHUD";

        public static string OpponentHUDKey => "OpponentHUD";

        public static string OpponentEffectHUDKey => "OpponentEffectHUD";

        public static string MyLifeGaugeKey => "MyLifeGauge";

        public static string OpponentLifeGaugeKey => "OpponentLifeGauge";

        public static string MyHandKey => "MyHand";

        public static string BattlefieldKey => "Battlefield";

        public static string EffectBattlefieldKey => "EffectBattlefield";

        public static string LibraryKey => "Library";

        public static string MyResourceHudKey => "MyResourceHud";

        public static string OpponentResourceHudKey => "OpponentResourceHud";

        /// <summary>
        /// The wildcard ETC key, which Show expands into several battlefield UI parts at once.
        /// </summary>
        public static string DimKey => "*";

        public static string DimHideDurationName => "Cutscene_Dim_Hide_Duration";

        public static string LocalizeKeyPrefix => "Cut/";

        public static Language DefaultLanguage => Language.Korean;
    }
}
