/*
 * Hands out translated tips in random order, each key once per round. Keys are shuffled into a
 * stack and popped one at a time, and the stack is reshuffled when it runs out.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Localization;
using System;

namespace ZenviRen.UI
{
	internal class TipSentenceRandomPicker
	{
		/// <summary>
		/// One generator shared by all pickers.
		/// </summary>
		private static Random random = new Random();

		private TipSentenceKeys tipSentenceKeys = new TipSentenceKeys();

		private Stack<string> keyStackToShow = new Stack<string>();

		public TipSentenceRandomPicker(TipSentenceKeys tipSentenceKeys)
		{
			this.tipSentenceKeys = tipSentenceKeys;
		}

		public string GetRandomTipSentence()
		{
			return DB.LocalizationDataRepository.TranslateText(Pop()) ?? string.Empty;
		}

		public string GetRandomTipSentence(Language targetLanguage)
		{
			return DB.LocalizationDataRepository.TranslateText(Pop(), targetLanguage) ?? string.Empty;
		}

		private string Pop()
		{
			if (keyStackToShow.Count <= 0)
			{
				MakeStack();
			}
			if (keyStackToShow.Count > 0)
			{
				return keyStackToShow.Pop();
			}
			// With no keys an empty string is returned and passed to TranslateText; a null
			// translation becomes an empty string.
			return string.Empty;
		}

		private void MakeStack()
		{
			List<string> list = Shuffle(tipSentenceKeys.SentenceKeys);
			keyStackToShow = new Stack<string>(list);
		}

		private List<string> Shuffle(List<string> shuffleTarget)
		{
			// Copying to an array leaves SentenceKeys in its order. The shuffle is Fisher–Yates:
			// for three keys, slot 2 swaps with a random index 0..2, then slot 1 with 0..1.
			string[] keys = shuffleTarget.ToArray();
			int i = keys.Length;
			while (i > 1)
			{
				i--;
				int swapIndex = random.Next(i + 1);
				string swapped = keys[swapIndex];
				keys[swapIndex] = keys[i];
				keys[i] = swapped;
			}
			return new List<string>(keys);
		}
	}
}
