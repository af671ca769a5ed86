/*
 * Holds the localized string database and the current target language, and serves lookups,
 * searches and key generation over per-language key-to-text dictionaries. Reload builds a fresh
 * database from the bundled asset path and then patches it. The patch first merges a decrypted
 * patch asset, then starts a coroutine that downloads a JSON file from the DLC server URL and
 * caches it under the persistent data path. Changing TargetLanguage refreshes the card
 * repository's translation hash and then dispatches a change message carrying the new language.
 * The constructor leaves db null, so any method that reads db needs Reload to have run first.
 */
namespace ZenviRen.Localization
{
    using ZenviRen.Data;
    using Melvezo;
    using IxmeZa;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using UnityEngine;

    public class LocalizationDataRepository
    {
        /// <summary>서버 URL</summary>
        private static string serverUrl;
        /// <summary>서버 경로</summary>
        private string ServerUrl
        {
            get
            {
                // The static URL gets its default only on a read that finds it null or empty;
                // because it is static, a value from SetDlcServerUrl is shared by every instance.
                if (serverUrl.IsNullOrEmpty())
                {
                    serverUrl = "http://localization-patch.example/CM/LocalizationDLC/1/";
                }
                return serverUrl;
            }
        }

        /// <summary>데이터 베이스</summary>
        private LocalizationData db;

        /// <summary>언어 변경 메시지</summary>
        private ChangeLanguageMessage changeLanguageMsg;

        public LocalizationDataRepository()
        {
            // One message object is created here and reused; the TargetLanguage setter only
            // updates its language field before each dispatch.
            this.changeLanguageMsg = new ChangeLanguageMessage();
        }

        /// <summary>번역할 언어</summary>
        private Language targetLanguage;
        /// <summary> 번역할 언어 </summary>
        public Language TargetLanguage
        {
            get
            {
                return this.targetLanguage;
            }
            set
            {
                // Assigning the current language again returns early, so no hash update or
                // dispatch happens.
                if (this.targetLanguage == value)
                    return;

                this.targetLanguage = value;
                this.changeLanguageMsg.language = this.targetLanguage;
                // The card repository's hash refresh is skipped while that repository is null, and
                // it runs before the message is dispatched.
                if (DB.CardDataRepository != null)
                {
                    DB.CardDataRepository.UpdateTranslateHash();
                }
                this.changeLanguageMsg.Dispatch();
            }
        }

        /// <summary> 번역할 언어 텍스트 </summary>
        public string TargetLanguageText
        {
            get
            {
                string resultText;
                // Any enum value without a case here falls to default and is shown as English.
                switch (TargetLanguage)
                {
                    case Language.English:
                        {
                            resultText = "English";
                            break;
                        }
                    case Language.Korean:
                        {
                            resultText = "한국어";
                            break;
                        }
                    case Language.Traditional_Chinese:
                        {
                            resultText = "繁體中文";
                            break;
                        }
                    case Language.Simplified_Chinese:
                        {
                            resultText = "简体中文";
                            break;
                        }
                    case Language.Japanese:
                        {
                            resultText = "日本語";
                            break;
                        }
                    case Language.German:
                        {
                            resultText = "Deutsch";
                            break;
                        }
                    case Language.Spanish:
                        {
                            resultText = "Español";
                            break;
                        }
                    case Language.French:
                        {
                            resultText = "Français";
                            break;
                        }
                    case Language.Thai:
                        {
                            resultText = "ไทย";
                            break;
                        }
                    case Language.Portuguese:
                        {
                            resultText = "Português";
                            break;
                        }
                    default:
                        {
                            resultText = "English";
                            break;
                        }
                }
                return resultText;
            }
        }

        /// <summary> 리로드 </summary>
        public void Reload()
        {
            // The new database replaces the old one, so entries added through RegisterText are
            // dropped; the patch step runs after the base asset is loaded.
            this.db = new LocalizationData(false);
            db.LoadDBToAssetPath("Localization/LocalizationDB");
            PatchLocalizationDB();
        }

        /// <summary> 데이터 리셋 및 저장 </summary>
        public void ClearAndSave()
        {
        }

        /// <summary> 문자 포함 여부 확인 </summary>
        public bool Contains(string key)
        {
            return this.db.Contains(key);
        }

        /// <summary> 문자 포함 여부 확인 </summary>
        public bool Contains(string key, Language lang)
        {
            return this.db.Contains(key, lang);
        }

        /// <summary> 텍스트로 문자 찾기 </summary>
        public string FindKeyFromText(string text)
        {
            // Languages are scanned in enum order; the first entry whose text matches exactly
            // (case-sensitive) gives the key, and null means no language holds that text.
            foreach (Language item in Enum.GetValues(typeof(Language)))
            {
                foreach (var keyValue in this.db.GetDictionary(item))
                {
                    if (keyValue.Value == text)
                    {
                        return keyValue.Key;
                    }
                }
            }

            return null;
        }

        /// <summary> 텍스트 검색 </summary>
        public List<string> Search(string partialKey = "", string partialText = "", Language? languageFilter = null)
        {
            var langDict = new Dictionary<string, Language>();

            // With a filter only that one language's dictionary is scanned; without one every enum
            // value is.
            Array values = languageFilter != null ? new Language?[] { languageFilter.Value } : Enum.GetValues(typeof(Language));

            foreach (Language lang in values)
            {
                foreach (var keyValue in this.db.GetDictionary(lang))
                {
                    // Both filters are case-insensitive substring tests, and an empty filter
                    // accepts everything, so Search() with no arguments lists every key.
                    var keyPass = partialKey.IsNullOrEmpty() || keyValue.Key.ToLowerInvariant().Contains(partialKey.ToLowerInvariant());
                    if (keyPass)
                    {
                        var textData = this.db.GetDictionary(lang)[keyValue.Key];
                        if (partialText.IsNullOrEmpty() || textData.ToLowerInvariant().Contains(partialText.ToLowerInvariant()))
                        {
                            // A key found in several languages is recorded once, under the first
                            // language that matched; only the keys are returned, sorted.
                            if (false == langDict.ContainsKey(keyValue.Key))
                            {
                                langDict.Add(keyValue.Key, lang);
                            }
                        }
                    }
                }
            }

            var keys = langDict.Keys.ToList();
            keys.Sort();
            return keys;
        }

        /// <summary> 문자열 검색 </summary>
        public List<string> SearchKeyStartsWith(string keyRoot)
        {
            var keys = new List<string>();
            Array values = Enum.GetValues(typeof(Language));

            foreach (Language lang in values)
            {
                foreach (var keyValue in this.db.GetDictionary(lang))
                {
                    // A null or empty root matches nothing; keys are not de-duplicated, so a key
                    // present in three languages appears three times in the sorted list.
                    if (!keyRoot.IsNullOrEmpty() && keyValue.Key.StartsWith(keyRoot))
                    {
                        keys.Add(keyValue.Key);
                    }
                }
            }

            keys.Sort();
            return keys;
        }

        /// <summary> 텍스트 키 생성 </summary>
        public string MakeTextKey(string source, string hint)
        {
            if (!hint.IsNullOrEmpty())
            {
                // The source's hash is written as eight uppercase hex digits, for example a hash
                // of 255 gives Text/hint/000000FF and a hash of -1 gives Text/hint/FFFFFFFF.
                return "Text/" + hint + "/" + source.GetHashCode().ToString("X08");
            }
            else
            {
                return "Text/" + source.GetHashCode().ToString("X08");
            }
        }

        /// <summary> 텍스트 등록 </summary>
        public void RegisterText(string key, string text, Language lang)
        {
            if (key.IsNullOrEmpty())
            {
                return;
            }

            // A key registered for any language also gets an empty English entry when English
            // lacks it; an existing English text is left as is unless lang is English.
            if (false == this.Contains(key, Language.English))
            {
                this.db.SetToDB(Language.English, key, string.Empty);
            }

            this.db.SetToDB(lang, key, text);
        }

        /// <summary> 일본어 텍스트 교체 </summary>
        public string ReplaceJapaneseText(string japaneseText)
        {
            // Each ordinary space becomes a space followed by U+2005, then each U+200B becomes an
            // ordinary space; in this order the spaces made by the second replace are not expanded
            // again.
            japaneseText = japaneseText
                .Replace(" ", " \u2005")
                .Replace("\u200B", " ");

            return japaneseText;
        }

        /// <summary> 번역 </summary>
        public string TranslateText(string key, Language target)
        {
            // A null or empty key returns null, while a key with no text for target returns an
            // empty string.
            if (!key.IsNullOrEmpty())
            {
                string translatedText = this.db.GetFromDB(target, key);
                if (translatedText == null)
                {
                    translatedText = string.Empty;
                }

                string tText = translatedText;
                string result;
                // Only Japanese results go through the space replacement.
                if (target == Language.Japanese)
                {
                    result = this.ReplaceJapaneseText(tText);
                }
                else
                {
                    result = tText;
                }

                return result;
            }
            else
            {
                return null;
            }
        }

        /// <summary> 번역 </summary>
        public string TranslateText(string key)
        {
            // Uses the current TargetLanguage.
            return TranslateText(key, this.TargetLanguage);
        }

        /// <summary> 해시코드 만들기 </summary>
        public string MakeHashCode(string prefix)
        {
            // 만약 동일한 해쉬코드가 존재하면 재생성
            string hashCode;

            do
            {
                // A fresh GUID's hash is appended as eight lowercase hex digits, for example
                // prefix Card_ with hash 255 gives Card_000000ff; the loop repeats while Contains
                // reports the key as already present.
                hashCode = prefix + Guid.NewGuid().GetHashCode().ToString("x8");
            }
            while (this.Contains(hashCode));

            return hashCode;
        }

        /// <summary> 로컬라이즈된 데이터 베이스 패치 </summary>
        public void PatchLocalizationDB()
        {
            // Nothing is patched until Reload has created db; a missing patch asset also returns
            // here, so the DLC download starts only after the bundled patch has been loaded.
            if (this.db == null)
            {
                return;
            }

            var locatlizationPatchData = BundleResources.Load<TextAsset>("localization/LocalizationPatchDB");
            if (locatlizationPatchData == null)
            {
                return;
            }

            // The asset's text is decrypted before LoadDB merges it into the database.
            string dataStr = AES.Decrypt128(locatlizationPatchData.text, AES.KEY);
            this.db.LoadDB(dataStr);
            // The download runs as a coroutine through Chore.Execute, so this method returns
            // before any DLC text is merged.
            Chore.Execute(LocalizationDLC);
        }

        /// <summary> 로컬라이즈된 패치 DLC </summary>
        private IEnumerator LocalizationDLC()
        {
            if (this.db != null)
            {
                string dlcLocalizationPath = Melvezo.UnityPath.WebCombine(this.ServerUrl, "LocalizationDLC.json");
                // The cache file path is fixed under persistentDataPath and is passed to
                // AssurePath before the request uses it.
                string localCachePath = Application.persistentDataPath + "/LocalizationCache/LocalizationDLC.json";
                Melvezo.PathEx.AssurePath(localCachePath);
                var loader = new Melvezo.HttpModule.LoadRequest()
                {
                    WebPath = dlcLocalizationPath,
                    LocalCachePath = localCachePath,
                };
                yield return Melvezo.WaitFor.Reply(loader);

                if (loader.Success && loader.Data != null)
                {
                    // The bytes are decoded as UTF-16 (Encoding.Unicode), and byte-order-mark
                    // characters are trimmed from both ends before parsing; without success and
                    // data the database keeps its earlier contents.
                    string jsonStr = Encoding.Unicode.GetString(loader.Data);
                    jsonStr = jsonStr.Trim('\uFEFF');
                    this.db.LoadJson(jsonStr, dlcLocalizationPath);
                }
            }
        }

        /// <summary> 서버 URL 설정 </summary>
        public static void SetDlcServerUrl(string url)
        {
            // A null URL is ignored and the previous value stays; an empty string is stored, but
            // the ServerUrl getter then puts the default back.
            if (url != null)
            {
                LocalizationDataRepository.serverUrl = url;
            }
        }
    }
}
