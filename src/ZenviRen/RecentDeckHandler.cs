/*
 * Stores deck choices as JSON strings in Unity PlayerPrefs and reads them back. Each save writes
 * the same serialized deck under two keys: the shared "RecentDeck" key and a key named after the
 * duel type. That keeps both the latest deck overall and the latest deck for each mode. The check
 * methods test a key's stored text, and the load methods deserialize it without testing it
 * themselves.
 */
using System.Runtime.CompilerServices;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using static EvtaRel.Duel.DuelParameter;

namespace ZenviRen
{
    public static class RecentDeckHandler
    {
        //마지막 플레이 덱 정보 저장 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SaveCurrentDuel(DeckInfo deckInfo, DuelParameter.DuelType duelType)
        {
            string deckJson = string.Empty;
            deckJson = Newtonsoft.Json.JsonConvert.SerializeObject(deckInfo);
            // The first write replaces the last deck of any mode, and the second replaces only the
            // last deck saved for this duel type.
            SaveText("RecentDeck", deckJson);
            SaveText(duelType.ToString(), deckJson);
        }

        // 최근 플레이한 덱 정보 로드 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckLoadDataValid(DuelType duelType)
        {
            string deckJson = string.Empty;
            deckJson = LoadText(duelType.ToString());
            // Newtonsoft writes a null DeckInfo as the text "null", so that stored value counts as
            // no data, just like a missing or empty key.
            return !(deckJson.IsNullOrEmpty() || deckJson == "null");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckLoadDataValid()
        {
            string deckJson = LoadText("RecentDeck");
            return !(deckJson.IsNullOrEmpty() || deckJson == "null");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DeckInfo LoadDeck(DuelType duelType)
        {
            string deckJson = string.Empty;
            deckJson = LoadText(duelType.ToString());
            return Newtonsoft.Json.JsonConvert.DeserializeObject<DeckInfo>(deckJson);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DeckInfo LoadRecentDeck()
        {
            string deckJson = LoadText("RecentDeck");
            return Newtonsoft.Json.JsonConvert.DeserializeObject<DeckInfo>(deckJson);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string LoadText(string key)
        {
            // A missing key returns the empty string rather than null, and the validity checks
            // read that as no data.
            return UnityEngine.PlayerPrefs.GetString(key, string.Empty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SaveText(string key, string text)
        {
            UnityEngine.PlayerPrefs.SetString(key, text);
        }
    }
}
