/*
 * Holds one leader's voice-line localization keys read from JSON and, for a chosen language, the
 * translated lines for each key split into arrays of alternatives. SetLanguage records the
 * language and then fills every array through TranslateKey, which looks the key up in the
 * localization repository and splits the result on '/'. The arrays stay null until SetLanguage has
 * run once, and each call replaces all of them together.
 */
using ZenviRen.Localization;
using IxmeZa;
using Newtonsoft.Json;
using UnityEngine;

namespace ZenviRen.Data
{	[JsonObject(MemberSerialization.OptIn)]
	public class LeaderSpeechData
	{
		/// <summary>
		/// SetLanguage translates neither SelectionVoiceTypes nor OptionKey.
		/// </summary>
		[JsonProperty] public readonly string SelectionVoiceTypes;
		[JsonProperty] public readonly string OptionKey;
		[JsonProperty] public readonly string MatchingSceneKey;
		[JsonProperty] public readonly string StartOfTurnKey;
		[JsonProperty] public readonly string AttackMoveKey;
		[JsonProperty] public readonly string FinishingAttackKey;
		[JsonProperty] public readonly string MatchLossKey;
		[JsonProperty] public readonly string MatchWinKey;
		[JsonProperty] public readonly string UsingActionCardKey;
		[JsonProperty] public readonly string FirstShardKey;
		[JsonProperty] public readonly string ShardObtainAKey;
		[JsonProperty] public readonly string ShardObtainBKey;
		[JsonProperty] public readonly string ShardObtainCKey;
		[JsonProperty] public readonly string MaximumShardsKey;
		[JsonProperty] public readonly string InsufficientShardsKey;
		[JsonProperty] public readonly string CardSwitchKey;

		[JsonIgnore]
		public Language CurrentLanguage { get; private set; }
		
		[JsonIgnore]
		public string[] MatchingScene { get; private set; }
		
		[JsonIgnore]
		public string[] StartOfTurn { get; private set; }
		
		[JsonIgnore]
		public string[] AttackMove { get; private set; }
		
		[JsonIgnore]
		public string[] FinishingAttack { get; private set; }
		
		[JsonIgnore]
		public string[] MatchLoss { get; private set; }
		
		[JsonIgnore]
		public string[] MatchWin { get; private set; }
		
		[JsonIgnore]
		public string[] UsingActionCard { get; private set; }
		
		[JsonIgnore]
		public string[] FirstShard { get; private set; }
		[JsonIgnore]
		public string[] ShardObtainA { get; private set; }
		[JsonIgnore]
		public string[] ShardObtainB { get; private set; }
		[JsonIgnore]
		public string[] ShardObtainC { get; private set; }
		[JsonIgnore]
		public string[] MaximumShards { get; private set; }
		[JsonIgnore]
		public string[] InsufficientShards { get; private set; }

		[JsonIgnore] 
		public string[] CardSwitch { get; private set; }

		public void SetLanguage(Language targetLanguage)
		{
			// Must be set first: TranslateKey reads CurrentLanguage, so every array below is built
			// for this language.
			CurrentLanguage = targetLanguage;

			MatchingScene = TranslateKey(MatchingSceneKey);
			StartOfTurn = TranslateKey(StartOfTurnKey);
			AttackMove = TranslateKey(AttackMoveKey);
			FinishingAttack = TranslateKey(FinishingAttackKey);
			MatchLoss = TranslateKey(MatchLossKey);
			MatchWin = TranslateKey(MatchWinKey);
			UsingActionCard = TranslateKey(UsingActionCardKey);
			FirstShard = TranslateKey(FirstShardKey);
			ShardObtainA = TranslateKey(ShardObtainAKey);
			ShardObtainB = TranslateKey(ShardObtainBKey);
			ShardObtainC = TranslateKey(ShardObtainCKey);
			MaximumShards = TranslateKey(MaximumShardsKey);
			InsufficientShards = TranslateKey(InsufficientShardsKey);
			CardSwitch = TranslateKey(CardSwitchKey);
		}
		
		/// <summary>
		/// Each call queries the repository, so one SetLanguage pass makes fourteen lookups, one
		/// per translated key field.
		/// </summary>
		private string[] TranslateKey(string key)
		{
			var translated = DB.LocalizationDataRepository.TranslateText(key, CurrentLanguage);
			// Splits the translation into alternative lines, e.g. "Go!/Charge!" becomes ["Go!",
			// "Charge!"]; text without '/' yields a one-element array.
			var splitVoices = translated.Split('/');
				
			return splitVoices;
		}
	}
}
