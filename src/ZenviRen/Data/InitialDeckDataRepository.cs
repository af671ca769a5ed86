/*
 * Loads sample decks, keyed by name, from an encoded JSON bundle resource once in the constructor
 * and answers lookups from that dictionary. Get and GetString log a warning and return null for an
 * unknown key. GetAIPracticeDeck goes through the shared DB.InitialDeckDataRepository instance,
 * not this one, to gather decks and then picks one at random.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EvtaRel;
using EvtaRel.Data;
using Debug = UnityEngine.Debug;

namespace ZenviRen.Data
{
	public class InitialDeckDataRepository
	{
		private static readonly string dataPath = $"Data/InitialDeckData";
		public static string SampleDeckName1 { get; private set; }
		public static string SampleDeckName2 { get; private set; }
		
		private readonly Dictionary<string, EvtaRel.Data.SampleDeckData> Data;

		static InitialDeckDataRepository()
		{
			SampleDeckName1 = "SampleDeck1";
			SampleDeckName2 = "SampleDeck2";
		}

		public InitialDeckDataRepository()
		{
			// A null result from the loader becomes an empty dictionary, so later lookups miss
			// with a warning instead of throwing on null.
			Data = IxmeZa.BundleResources.LoadEncodedJson<Dictionary<string, EvtaRel.Data.SampleDeckData>>(dataPath)
				?? new Dictionary<string, EvtaRel.Data.SampleDeckData>();
		}

		public EvtaRel.Data.SampleDeckData Get(string sampleDeckNo)
		{
			if (Data.TryGetValue(sampleDeckNo, out EvtaRel.Data.SampleDeckData sampleDeckData) == false)
			{
				Debug.LogWarning($"Failed to GetSampleDeckData()");
				return null;
			}

			return sampleDeckData;
		}

		public string GetString(string sampleDeckNo)
		{
			if (Data.TryGetValue(sampleDeckNo, out EvtaRel.Data.SampleDeckData sampleDeckData) == false)
			{
				Debug.LogWarning($"Failed to GetSampleDeckData()");
				return null;
			}

			// A comma follows each card name, including the last. Cards "A" and "B" give "A,B,",
			// and an empty card list gives "".
			var sb = new StringBuilder();
			foreach (var cardName in sampleDeckData.Cards)
			{
				sb.Append(cardName);
				sb.Append(',');
			}

			return sb.ToString();
		}

		public DeckInfo GetAIPracticeDeck(string leaderName)
		{
			var sampleDecks = new List<EvtaRel.Data.SampleDeckData>();

			// Only the keys SampleDeck1 through SampleDeck4 are tried; a missing key is skipped,
			// after Get has logged its warning.
			for (int i = 1; i <= 4; i++)
			{
				var sampleDeck = DB.InitialDeckDataRepository.Get("SampleDeck" + i);
				if (sampleDeck == null)
					continue;
				sampleDecks.Add(sampleDeck);
			}

			var sameLeaderDecks = new List<EvtaRel.Data.SampleDeckData>();

			foreach (var deck in sampleDecks)
			{
				if (deck.LeaderCard == leaderName)
				{
					sameLeaderDecks.Add(deck);
				}
			}

			// Decks whose LeaderCard equals leaderName are chosen first; if there are none, any
			// found sample deck may be picked.
			if (sameLeaderDecks.Any())
			{
				return (DeckInfo)sameLeaderDecks[new Random().Next(sameLeaderDecks.Count)];
			}

			// If none of the four keys exists, sampleDecks is empty, Next(0) returns 0, and
			// indexing the list throws ArgumentOutOfRangeException.
			return (DeckInfo)sampleDecks[new Random().Next(sampleDecks.Count)];
		}
	}
}
