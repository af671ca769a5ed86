/*
 * Collects the tip sentence keys once, at construction. Before the database is initialized, the
 * keys come from localization keys starting with "TipSentenceData/", with duplicates removed.
 * Afterwards they come from the SentenceKey of each tip record that passes IsShowable, and
 * duplicates are kept.
 */
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;

namespace ZenviRen.UI
{
	internal class TipSentenceKeys
	{
		public List<string> SentenceKeys { get; private set; }

		public TipSentenceKeys()
		{
			LoadTipSentenceKeysFromDB();
		}

		private void LoadTipSentenceKeysFromDB()
		{
			SentenceKeys = new List<string>();
			if (!DB.IsInitialized)
			{
				SentenceKeys = DB.LocalizationDataRepository.SearchKeyStartsWith("TipSentenceData/").Distinct().ToList();
				return;
			}
			List<string> allKeys = DB.TipSentenceDataRepository.GetAllKeys();
			foreach (string item in allKeys)
			{
				TipSentenceData data = DB.TipSentenceDataRepository.GetData(item);
				if (data != null && IsShowable(data))
				{
					SentenceKeys.Add(data.SentenceKey);
				}
			}
		}

		private bool IsShowable(TipSentenceData sentenceData)
		{
			// Every non-null record is accepted.
			return true;
		}
	}
}
