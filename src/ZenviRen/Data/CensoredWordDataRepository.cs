/*
 * Loads censored-word tables once, at construction, then answers whether a nickname or chat line
 * is censored, or masks censored chat words. The constructor fills language-keyed word lists.
 * Every later check compares text after the same ReplaceUpperWord normalization. Name checks also
 * compare against every card's translated alias and real name.
 */
using EvtaRel.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Localization;
using Melvezo;

namespace ZenviRen.Data
{
	public class CensoredWordDataRepository
	{
		/// <summary>
		/// Each is set once by the constructor. Nick, Chat and Character lists are normalized.
		/// NotCharacter is kept as loaded.
		/// </summary>
		private Dictionary<Language, List<string>> CensoredNickDictionary = null;
		private Dictionary<Language, List<string>> CensoredChatDictionary = null;
		private Dictionary<Language, List<string>> CensoredCharacterDictionary = null;
		private Dictionary<Language, List<string>> CensoredNotCharacterDictionary = null;

		private readonly string dataPath;

		/// <summary>
		/// 금칙어 표(Data/CensoredWordData): "Nick", "Chat", "Character", "NotCharacter" 각각 언어 → 단어 목록.
		/// 닉네임과 채팅 단어는 대문자로 바꿔 긴 것부터, 캐릭터 단어는 나눠서 NotCharacter에 든 것을 뺀다. 없는 표는 빈 목록이다.
		/// </summary>
		public CensoredWordDataRepository()
		{
			dataPath = "Data/CensoredWordData";
			// A null load result becomes an empty table, so every lookup below still yields lists.
			Dictionary<string, Dictionary<Language, List<string>>> table = IxmeZa.BundleResources.LoadEncodedJson<Dictionary<string, Dictionary<Language, List<string>>>>(dataPath)
				?? new Dictionary<string, Dictionary<Language, List<string>>>();

			Dictionary<Language, List<string>> Get(string name)
			{
				return table.TryGetValue(name, out var words) && words != null ? words : new Dictionary<Language, List<string>>();
			}

			// This must be assigned before the Character loop, because ParseCharacterList reads it
			// for exclusions.
			CensoredNotCharacterDictionary = Get("NotCharacter");
			CensoredNickDictionary = new Dictionary<Language, List<string>>();
			foreach (var item in Get("Nick"))
				CensoredNickDictionary[item.Key] = EditCensordWordList(item.Value);
			CensoredChatDictionary = new Dictionary<Language, List<string>>();
			foreach (var item in Get("Chat"))
				CensoredChatDictionary[item.Key] = EditCensordWordList(item.Value);
			CensoredCharacterDictionary = new Dictionary<Language, List<string>>();
			foreach (var item in Get("Character"))
				CensoredCharacterDictionary[item.Key] = ParseCharacterList(item.Key, item.Value);
		}

		private List<string> ParseCharacterList(Language language, List<string> wordList)
		{
			var resultList = new List<string>();
			var notCharacterList = new List<string>();
			if (CensoredNotCharacterDictionary.ContainsKey(language))
			{
				notCharacterList = CensoredNotCharacterDictionary[language];
			}
			foreach (var word in wordList)
			{
				var words = SplitCharacterWord(word);
				foreach (var w in words)
				{
					var text = w.Trim();
					// Exclusions are compared against the trimmed part before normalization, so
					// NotCharacter entries must match that raw form, case included.
					if (!notCharacterList.Contains(text))
					{
						text = ReplaceUpperWord(text);
						resultList.Add(text);
					}
				}
			}
			return resultList;
		}

        private List<string> EditCensordWordList (List<string> wordList)
        {
            var list = new List<string>();
            foreach (var word in wordList)
            {
                var text = ReplaceUpperWord(word);
                list.Add(text);
            }

            // Words are sorted longest first, so GetCensoredChat masks a longer word before a
            // shorter one inside it. With ABC and AB, ABC becomes *** and AB then finds nothing
            // left to replace.
            list.Sort((left, right) => { return right.Length.CompareTo(left.Length); });
            return list;
        }

        public bool IsCensoredName(string name)
		{
			// An empty name counts as censored.
			if (name.IsNullOrEmpty()) return true;

			var normalizedName = ReplaceUpperWord(name);
			// Nick words match as substrings, and the lists of every language are checked.
			foreach (var item in CensoredNickDictionary)
			{
				foreach (var censored in item.Value)
				{
					if (normalizedName.Contains(censored))
					{
						return true;
					}
				}
			}

			// A character word must equal the whole normalized name; containing one is not enough
			// here.
			foreach (var item in CensoredCharacterDictionary)
			{
				if (item.Value.Contains(normalizedName)) return true;
			}

			// Each card's alias and real name are translated into every language, then split like
			// character words. A name equal to any normalized part is censored. Every call scans
			// all cards.
			var cardNames = DB.CardDataRepository.GetAllCardNames();
			foreach (var cardName in cardNames)
			{
				var cardData = DB.CardDataRepository.GetCardData(cardName);
				foreach (var language in LanguageEx.Values)
				{
					var alias = DB.LocalizationDataRepository.TranslateText(cardData.currentAliasKey, language);
					if (!alias.IsNullOrEmpty())
					{
						foreach (var split in SplitCharacterWord(alias))
						{
							if (ReplaceUpperWord(split).Equals(normalizedName)) return true;
						}
					}
					var unique = DB.LocalizationDataRepository.TranslateText(cardData.realNameKey, language);
					if (!unique.IsNullOrEmpty())
					{
						foreach (var split in SplitCharacterWord(unique))
						{
							if (ReplaceUpperWord(split).Equals(normalizedName)) return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Each matching word is replaced by asterisks of its length. Empty chat, or a language
		/// with no list, comes back unchanged.
		/// </summary>
		public string GetCensoredChat(Language language, string chat)
		{
			if (string.IsNullOrEmpty(chat))
			{
				return chat;
			}

			var resultString = chat;
			// Matches are detected on the uppercased original text. Stored words had spaces,
			// hyphens, periods and apostrophes removed, so a word loaded as "A B" only matches
			// chat containing "AB".
			var upperText = chat.ToUpper();
			if (!CensoredChatDictionary.ContainsKey(language))
			{
				return chat;
			}
			foreach (var word in CensoredChatDictionary[language])
			{
				if (upperText.Contains(word))
				{
					// The word is escaped before use as a regex pattern, so any regex
					// metacharacters in it match literally.
					resultString = System.Text.RegularExpressions.Regex.Replace(resultString, System.Text.RegularExpressions.Regex.Escape(word), new string('*', word.Length),
						System.Text.RegularExpressions.RegexOptions.IgnoreCase);
				}
			}

			return resultString;
		}

		/// <summary>
		/// This runs the same test as GetCensoredChat without masking. Unlike IsCensoredName, it
		/// returns false for empty input.
		/// </summary>
		public bool IsCensoredChat(Language language, string chat)
		{
			if (string.IsNullOrEmpty(chat))
			{
				return false;
			}
			var upperText = chat.ToUpper();
			if (!CensoredChatDictionary.ContainsKey(language))
			{
				return false;
			}
            foreach (var word in CensoredChatDictionary[language])
            {
                if (upperText.Contains(word))
                {
                    return true;
                }
            }
            return false;
		}

		private string[] SplitCharacterWord(string word)
		{
			// This splits on ASCII and full-width parentheses and colons, plus ampersand and
			// comma, and drops empty pieces. For example, "Alpha (Beta)" gives "Alpha " and
			// "Beta".
			return word.Split(new char[] { '(', ')', ':', '&', ',', '（', '）', '：' }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// For example, "Mr. O'Neil-Smith" becomes "MRONEILSMITH". Only the space character is
		/// removed; other whitespace stays.
		/// </summary>
		private string ReplaceUpperWord(string word)
		{
			var result = word;
			result = result.Replace(" ", string.Empty);
			result = result.Replace("-", string.Empty);
			result = result.Replace(".", string.Empty);
			result = result.Replace("'", string.Empty);
			result = result.ToUpper();
			return result;
		}
	}
}
