/*
 * Holds one card's definition as Newtonsoft.Json reads it: the serializer builds the object
 * through the public parameterless constructor and fills every property marked JsonProperty, while
 * the JsonIgnore members never take part in JSON. The detail keys and relation strings arrive
 * afterwards from a CardDetailData through SetCardDetailData, so they stay null until that call.
 * SynergyList turns the three synergy slots into a list once and caches it, and
 * IsPurchasableByGold derives gold purchasability from rarity alone.
 */
using System.Collections.Generic;
using Melvezo;

namespace EvtaRel.Data
{
	public class CardData
	{
		/// <summary>
		/// JsonProperty on a property with a private setter lets Newtonsoft assign it during
		/// deserialization while other code can only read it; the same pattern holds for every
		/// JsonProperty member below.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]
		public int uniqueId { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string name { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string originalAlias { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string currentAliasKey { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string currentAlias { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string realNameKey { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string realName { get; private set; }

		/// <summary>
		/// Ignored by JSON and assigned only by SetCardDetailData, as are siteKey, powersKey and
		/// finishWordKey.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		public string summaryKey { get; private set; }

		[Newtonsoft.Json.JsonIgnore]
		public string siteKey { get; private set; }

		[Newtonsoft.Json.JsonIgnore]
		public string powersKey { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string season { get; private set; }

		/// <summary>
		/// StringEnumConverter reads and writes the enum by member name rather than its number, so
		/// a JSON value must match a CardRarity name; the order of the two attributes has no
		/// effect.
		/// </summary>
		[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
		[Newtonsoft.Json.JsonProperty]
		public CardRarity rarity { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
		public CardType cardType { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public bool storyOnly { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public bool minion { get; private set; }

		/// <summary>
		/// Three trigger values, each with nine separate per-level properties; there is no array,
		/// so another level or trigger means adding properties by hand.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]
		public string triggerValue1 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue2 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue3 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue1Level1 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue1Level2 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue1Level3 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue1Level4 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue1Level5 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue1Level6 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue1Level7 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue1Level8 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue1Level9 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue2Level1 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue2Level2 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue2Level3 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue2Level4 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue2Level5 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue2Level6 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue2Level7 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue2Level8 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue2Level9 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue3Level1 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue3Level2 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue3Level3 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue3Level4 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue3Level5 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue3Level6 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue3Level7 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue3Level8 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string triggerValue3Level9 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string text { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string textKey { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public int cost { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public int maxCardLevel { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public int hp { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public int atk { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public bool boosterBan { get; private set; }

		[Newtonsoft.Json.JsonIgnore]
		public string finishWordKey { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
		public Progress progress { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string tempImage { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string SynergyData1 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string SynergyData2 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string SynergyData3 { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string msgKey { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string msg { get; private set; }

		/// <summary>
		/// Nullable, so a missing or null JSON value leaves it null instead of the enum's default
		/// member; the converter handles the nullable enum by name as well.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]
		[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
		public AbilityTag? AbilityTag { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public string artist { get; private set; }

		/// <summary>
		/// Unlike the other properties, this and TranslateHash have public setters and are never
		/// written to or read from JSON.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		public int Hash { get; set; }

		[Newtonsoft.Json.JsonIgnore]
		public int TranslateHash { get; set; }

		/// <summary>
		/// Cache for SynergyList; null until the getter first runs.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		private List<string> synergyList;

		[Newtonsoft.Json.JsonIgnore]
		public List<string> SynergyList
		{
			get
			{
				// Built only once, so the same list instance is returned on every read and any
				// caller that edits it changes what later callers see.
				if (synergyList != null)
				{
					return synergyList;
				}
				synergyList = new List<string>();
				// Empty slots are skipped, so positions shift: with SynergyData1 "A", SynergyData2
				// null and SynergyData3 "B" the list is ["A", "B"], and index 1 holds slot 3, not
				// slot 2.
				if (SynergyData1.IsNullOrEmpty() == false)
				{
					synergyList.Add(SynergyData1);
				}
				if (SynergyData2.IsNullOrEmpty() == false)
				{
					synergyList.Add(SynergyData2);
				}
				if (SynergyData3.IsNullOrEmpty() == false)
				{
					synergyList.Add(SynergyData3);
				}
				return synergyList;
			}
		}

		/// <summary>
		/// The four relation strings are ignored by JSON and stay null until SetCardDetailData
		/// copies them in.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		public string RelationAllies { get; private set; }

		[Newtonsoft.Json.JsonIgnore]
		public string RelationFoes { get; private set; }

		[Newtonsoft.Json.JsonIgnore]
		public string RelationActions { get; private set; }

		[Newtonsoft.Json.JsonIgnore]
		public string RelationCharacters { get; private set; }

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsPurchasableByGold()
		{
			// Only Common and Uncommon return true; every other rarity, including any member later
			// added to CardRarity, falls to false.
			switch (rarity)
			{
				case CardRarity.Common:
				case CardRarity.Uncommon:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Public and parameterless, so Newtonsoft can create the object before assigning the JSON
		/// properties.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CardData()
		{
		}

		/// <summary>
		/// Copies the eight detail-only values from detailData, overwriting any earlier call's
		/// values; a null detailData throws on the first assignment before any field changes. It
		/// does not touch the synergy slots or the cached SynergyList.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetCardDetailData(CardDetailData detailData)
		{
			finishWordKey = detailData.finishWordKey;
			summaryKey = detailData.summaryKey;
			siteKey = detailData.siteKey;
			powersKey = detailData.powersKey;
			RelationAllies = detailData.RelationAllies;
			RelationFoes = detailData.RelationFoes;
			RelationActions = detailData.RelationActions;
			RelationCharacters = detailData.RelationCharacters;
		}
	}
}
