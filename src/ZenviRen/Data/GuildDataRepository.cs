/*
 * Loads three lookup tables from bundled encoded JSON when the repository is constructed: guild
 * level settings, guild experience thresholds and donation rewards keyed by card rarity.
 * GuildLevelData is filled from private nullable per-rarity counts and weekday flags. Its computed
 * properties then turn those into request and donation lists and a set of days, building new
 * objects on every read.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using IxmeZa;

namespace ZenviRen.Data
{
	public class GuildDataRepository
	{
		public	Dictionary<int, GuildLevelData>		GuildLevelDataDic			{ get; private set; }
		public	Dictionary<int, GuildExpData>		GuildExpDataDic				{ get; private set; }

		public	Dictionary<EvtaRel.Data.CardRarity, GuildDonationRewardData>	GuildDonationRewardDic	{ get; private set; }

		public	GuildDataRepository()
		{
			Initialize();
		}

		/// <summary>
		/// Each call loads fresh tables and replaces all three dictionaries, so any code still
		/// holding a previous dictionary keeps the old data.
		/// </summary>
		public	void				Initialize()
		{
			GuildLevelDataDic = BundleResources.LoadEncodedJson<Dictionary<int, GuildLevelData>>("Data/GuildLevelData");
			GuildExpDataDic = BundleResources.LoadEncodedJson<Dictionary<int, GuildExpData>>("Data/GuildLevelExpData");
			GuildDonationRewardDic = BundleResources.LoadEncodedJson<Dictionary<EvtaRel.Data.CardRarity, GuildDonationRewardData>>("Data/GuildDonationRewardRates");
		}
	}

	public class GuildLevelData
	{
		/// <summary>
		/// A null here means the key was absent from the JSON, and that rarity is then left out of
		/// the lists built below.
		/// </summary>
		[JsonProperty]
		private int?		CommonRequestCount;
		[JsonProperty]
		private int?		CommonDonateCount;
		[JsonProperty]
		private int?		UncommonRequestCount;
		[JsonProperty]
		private int?		UncommonDonateCount;
		[JsonProperty]
		private int?		RareRequestCount;
		[JsonProperty]
		private int?		RareDonateCount;
		/// <summary>
		/// The seven weekday flags are passed to DayOfWeeks unchanged in Sunday-to-Saturday order,
		/// nulls included.
		/// </summary>
		[JsonProperty]
		private bool?	RareRequestSunday;
		[JsonProperty]
		private bool?	RareRequestMonday;
		[JsonProperty]
		private bool?	RareRequestTuesday;
		[JsonProperty]
		private bool?	RareRequestWednesday;
		[JsonProperty]
		private bool?	RareRequestThursday;
		[JsonProperty]
		private bool?	RareRequestFriday;
		[JsonProperty]
		private bool?	RareRequestSaturday;

		[JsonProperty]
		public int Level { get; private set; }
		[JsonProperty]
		public int MemberCount { get; private set; }
		[JsonProperty]
		public int DailyDonateLimit { get; private set; }

		public EvtaRel.DayOfWeeks RareRequestableDays
		{
			get
			{
				return new EvtaRel.DayOfWeeks(RareRequestSunday, RareRequestMonday, RareRequestTuesday, RareRequestWednesday, RareRequestThursday, RareRequestFriday, RareRequestSaturday);
			}
		}

		/// <summary>
		/// Builds a new list on each read in Common, Uncommon, Rare order, skipping null counts; a
		/// count of zero still adds an entry. Example: Common 5, Uncommon null, Rare 1 gives two
		/// entries, Common×5 then Rare×1.
		/// </summary>
		public List<CardRequestData> CardRequestList
		{
			get
			{
				List<CardRequestData> retDataList = new List<CardRequestData>();

				if (CommonRequestCount.HasValue == true)
					retDataList.Add(new CardRequestData { CardRarity = EvtaRel.Data.CardRarity.Common, Count = CommonRequestCount.Value });
				if (UncommonRequestCount.HasValue == true)
					retDataList.Add(new CardRequestData { CardRarity = EvtaRel.Data.CardRarity.Uncommon, Count = UncommonRequestCount.Value });
				if (RareRequestCount.HasValue == true)
					retDataList.Add(new CardRequestData { CardRarity = EvtaRel.Data.CardRarity.Rare, Count = RareRequestCount.Value });

				return retDataList;
			}
		}

		/// <summary>
		/// Built the same way as CardRequestList, from the donate counts instead of the request
		/// counts.
		/// </summary>
		public List<CardDonateData> CardDonateList
		{
			get
			{
				List<CardDonateData> retDataList = new List<CardDonateData>();

				if (CommonDonateCount.HasValue == true)
					retDataList.Add(new CardDonateData { CardRarity = EvtaRel.Data.CardRarity.Common, Count = CommonDonateCount.Value });
				if (UncommonDonateCount.HasValue == true)
					retDataList.Add(new CardDonateData { CardRarity = EvtaRel.Data.CardRarity.Uncommon, Count = UncommonDonateCount.Value });
				if (RareDonateCount.HasValue == true)
					retDataList.Add(new CardDonateData { CardRarity = EvtaRel.Data.CardRarity.Rare, Count = RareDonateCount.Value });

				return retDataList;
			}
		}
	}

	public class CardRequestData
	{
		public EvtaRel.Data.CardRarity	CardRarity;
		public	int	Count;
	}

	public class CardDonateData
	{
		public EvtaRel.Data.CardRarity	CardRarity;
		public int Count;
	}

	public class GuildDonationRewardData
	{
		/// <summary>
		/// StringEnumConverter lets the JSON give the rarity as its enum member name.
		/// </summary>
		[JsonProperty]
		[JsonConverter(typeof(StringEnumConverter))]
		public ZenviRen.Protocol.CardRarity	CardRarity			{ get; private set; }
		[JsonProperty]
		public int Gold									{ get; private set; }
		[JsonProperty]
		public int Exp									{ get; private set; }

		[JsonProperty]
		public int GuildExp								{ get; private set; }
	}

	/// <summary>
	/// One row of the experience table, held in GuildExpDataDic under an int key.
	/// </summary>
	public class GuildExpData
	{
		[JsonProperty]
		public int		Level				{ get; private set; }
		[JsonProperty]
		public int		RequiredExp			{ get; private set; }
	}
}
