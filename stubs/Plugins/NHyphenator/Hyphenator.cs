// Stands in for the NHyphenator plug-in: Liang's pattern hyphenation over TeX-style pattern and exception lists.
using System;
using System.Collections.Generic;
using System.Text;

namespace NHyphenator
{
    /// <summary>Hands the pattern text (e.g. ".ach4 a1b") and the exception text (e.g. "as-so-ciate") to the hyphenator.</summary>
    public interface IHyphenatePatternsLoader
    {
        string LoadPatterns();
        string LoadExceptions();
    }

    /// <summary>
    /// Puts the hyphen symbol at every break point of every word in a text. A word is a run of letters; words shorter
    /// than minWordLength stay whole; no piece shorter than minLetterCount is split off at either end; the text's last
    /// word is hyphenated only when hyphenateLastWord is set (a text of one word is always hyphenated). Exceptions name a word's breaks outright.
    /// </summary>
    public class Hyphenator
    {
        private readonly Dictionary<string, int[]> patterns = new Dictionary<string, int[]>();
        private readonly Dictionary<string, bool[]> exceptions = new Dictionary<string, bool[]>();
        private readonly string hyphenateSymbol;
        private readonly int minWordLength;
        private readonly int minLetterCount;
        private readonly bool hyphenateLastWord;
        private int maxPatternLength;

        public Hyphenator(IHyphenatePatternsLoader loader, string hyphenateSymbol = "\u00AD", int minWordLength = 5, int minLetterCount = 3, bool hyphenateLastWord = false)
        {
            if (loader == null) throw new ArgumentNullException(nameof(loader));
            this.hyphenateSymbol = hyphenateSymbol ?? "\u00AD";
            this.minWordLength = minWordLength;
            this.minLetterCount = Math.Max(1, minLetterCount);
            this.hyphenateLastWord = hyphenateLastWord;
            foreach (var item in Split(loader.LoadPatterns())) AddPattern(item);
            foreach (var item in Split(loader.LoadExceptions())) AddException(item);
        }

        private static string[] Split(string text)
        {
            return (text ?? string.Empty).Split(new[] { ' ', '\t', '\r', '\n', ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        // "a1b2c" -> letters "abc", levels [0,1,2,0]: levels[i] is the value of the gap before letter i.
        private void AddPattern(string pattern)
        {
            if (pattern.StartsWith("%", StringComparison.Ordinal)) return;
            var letters = new StringBuilder();
            var levels = new List<int> { 0 };
            foreach (var c in pattern)
            {
                if (char.IsDigit(c)) levels[levels.Count - 1] = c - '0';
                else
                {
                    letters.Append(char.ToLowerInvariant(c));
                    levels.Add(0);
                }
            }
            if (letters.Length == 0) return;
            var key = letters.ToString();
            patterns[key] = levels.ToArray();
            maxPatternLength = Math.Max(maxPatternLength, key.Length);
        }

        // "as-so-ciate" -> word "associate", breaks before letters 2 and 4.
        private void AddException(string exception)
        {
            var word = new StringBuilder();
            var breaks = new List<bool> { false };
            foreach (var c in exception)
            {
                if (c == '-') breaks[breaks.Count - 1] = true;
                else
                {
                    word.Append(char.ToLowerInvariant(c));
                    breaks.Add(false);
                }
            }
            if (word.Length > 0) exceptions[word.ToString()] = breaks.ToArray();
        }

        public string HyphenateText(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            var words = new List<(int start, int length)>();
            for (var i = 0; i < text.Length;)
            {
                if (!char.IsLetter(text[i])) { i++; continue; }
                var start = i;
                while (i < text.Length && char.IsLetter(text[i])) i++;
                words.Add((start, i - start));
            }
            if (!hyphenateLastWord && words.Count > 1) words.RemoveAt(words.Count - 1);

            var result = new StringBuilder(text.Length + 8);
            var copied = 0;
            foreach (var (start, length) in words)
            {
                result.Append(text, copied, start - copied);
                result.Append(HyphenateWord(text.Substring(start, length)));
                copied = start + length;
            }
            result.Append(text, copied, text.Length - copied);
            return result.ToString();
        }

        private string HyphenateWord(string word)
        {
            if (word.Length < minWordLength) return word;
            var breaks = BreaksOf(word.ToLowerInvariant());
            var result = new StringBuilder(word.Length + 4);
            for (var i = 0; i < word.Length; i++)
            {
                if (breaks[i] && i >= minLetterCount && word.Length - i >= minLetterCount) result.Append(hyphenateSymbol);
                result.Append(word[i]);
            }
            return result.ToString();
        }

        // breaks[i]: a break may come before letter i.
        private bool[] BreaksOf(string word)
        {
            if (exceptions.TryGetValue(word, out var listed)) return listed;
            var padded = "." + word + ".";
            var levels = new int[padded.Length + 1];
            for (var start = 0; start < padded.Length; start++)
            {
                for (var length = 1; length <= maxPatternLength && start + length <= padded.Length; length++)
                {
                    if (!patterns.TryGetValue(padded.Substring(start, length), out var values)) continue;
                    for (var k = 0; k < values.Length; k++)
                        levels[start + k] = Math.Max(levels[start + k], values[k]);
                }
            }
            var breaks = new bool[word.Length + 1];
            // Letter i of the word is padded letter i + 1; the gap before it is levels[i + 1].
            for (var i = 1; i < word.Length; i++) breaks[i] = levels[i + 1] % 2 == 1;
            return breaks;
        }
    }
}
