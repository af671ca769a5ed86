using System;
using System.Runtime.CompilerServices;
using ZenviRen.Localization;
using Melvezo;
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    /// <summary>
    /// 하위 퀘스팅 데이터 정보
    /// </summary>
    public class SubObjectiveData
    {
        /// <summary>
        /// 하위 퀘스트 ID
        /// </summary>
        [JsonProperty]
        public string SubObjectiveID { get; private set; }

        /// <summary>
        /// 스테이지 ID
        /// </summary>
        [JsonProperty]
        public int StageID { get; private set; }
        
        /// <summary>
        /// 하위 퀘스트 타입
        /// </summary>
        [JsonProperty]
        public string Type { get; private set; }

        /// <summary>
        /// SubQuestValue0
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Value0 { get; private set; }

        /// <summary>
        /// SubQuestValue1
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Value1 { get; private set; }

        /// <summary>
        /// SubQuestValue2
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Value2 { get; private set; }

        /// <summary>
        /// 식별자
        /// </summary>        
        [JsonProperty]
        private string textKey;

        /// <summary>
        /// 데이터 값들을 배열로 반환
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[] GetValues()
        {
            // The array always has three slots in Value0..Value2 order; absent values stay null
            // rather than shrinking the array.
            return new[] {Value0, Value1, Value2};
        }

        /// <summary>
        /// 퀘스트 텍스트를 반환
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetText()
        {
            string text = DB.LocalizationDataRepository.TranslateText(textKey);
            if (DB.LocalizationDataRepository.TargetLanguage == Language.Korean)
            {
                // The Korean path uses KoreanFormatter.CurrentInfo as the format provider so the
                // Korean formatter can process the arguments; other languages use the plain
                // format.
                return string.Format(KoreanFormatter.CurrentInfo, text, TryConvertToCardName(Value0), TryConvertToCardName(Value1), TryConvertToCardName(Value2));
            }
            else
            {
                // Placeholders {0}..{2} in the translated text map to Value0..Value2 after
                // card-name conversion; a placeholder beyond {2} makes string.Format throw.
                return string.Format(text, TryConvertToCardName(Value0), TryConvertToCardName(Value1), TryConvertToCardName(Value2));
            }
        }

        /// <summary>
        /// 텍스트를 localization된 카드 이름으로 변환을 시도한다. 카드 이름을 찾지 못하면 원본 텍스트를 반환한다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string TryConvertToCardName(string text)
        {
            // Null or empty values skip the card lookup and come back unchanged, so a null value
            // formats as an empty argument.
            if (text.IsNullOrEmpty() == false
                && DB.CardDataRepository.Contains(text))
            {
                var data = DB.CardDataRepository.GetCardData(text);
                // The displayed name comes from the card's currentAliasKey, translated into the
                // target language, not from the card ID.
                return DB.LocalizationDataRepository.TranslateText(data.currentAliasKey);
            }

            // Values that are not card IDs, such as counts, are passed through as raw text.
            return text;
        }
    }
}
