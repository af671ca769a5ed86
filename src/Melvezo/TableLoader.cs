/*
 * Base for loading CSV tables from Unity resources and parsing cell text. LoadCSV checks the
 * file's first two lines against the expected column names and types, records where each expected
 * column sits, and returns all lines. Subclasses then split rows with ParseLine, find cells
 * through ColumnIndices and convert them with the Read helpers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Melvezo
{
    public class TableLoader
    {
        /// <summary>
        /// Entry i holds the file column of the i-th expected column; each LoadCSV builds it again.
        /// </summary>
        protected List<int> ColumnIndices;

        public TableLoader()
        {
        }

        [NotNull]
        public static string[] ParseLine([NotNull] string line)
        {
            // resultIndex is the slot of an open quoted field that is still collecting pieces, or
            // -1 when none is open. extraCount is how many pieces have been merged, which is how
            // far later fields shift left.
            int resultIndex = -1;
            string[] resultChars = line.Split(Separator.COMMA_SEPARATORS);
            int extraCount = 0;

            for (int i = 0; i < resultChars.Length; i++)
            {
                int idx = i - extraCount;
                // Example: a,"b,c",d splits into four pieces. The piece "b opens slot 1, c" is
                // appended and closes it as b,c, and d shifts from slot 3 to slot 2, so the resize
                // leaves [a, b,c, d].
                resultChars[idx] = resultChars[i];
                string resultChar = resultChars[idx];

                if (resultIndex > -1)
                {
                    resultChars[resultIndex] += "," + resultChar;
                    extraCount++;

                    // A quote that never closes swallows the rest of the line and keeps its
                    // leading quote, since quotes are stripped only when the closing piece
                    // arrives.
                    if (resultChar.Length > 0 && resultChar[resultChar.Length - 1] == '"')
                    {
                        resultChars[resultIndex] =
                            resultChars[resultIndex].Substring(1, resultChars[resultIndex].Length - 2);
                        resultIndex = -1;
                    }

                    continue;
                }

                if (resultChar.Length > 0 && resultChar[0] == '"')
                {
                    if (resultChar.Length > 1 && resultChar[resultChar.Length - 1] == '"')
                        resultChars[idx] = resultChar.Substring(1, resultChar.Length - 2);
                    else
                        resultIndex = idx;
                }
            }

            Array.Resize(ref resultChars, resultChars.Length - extraCount);

            return resultChars;
        }

        protected string[] LoadCSV(string resourcesPath, string firstLine, string secondLine)
        {
            var diffText = ResourcesEx.LoadTextResource(resourcesPath);
            var lines = diffText.Split(Separator.LINE_SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
            // Empty lines are dropped, so the names line and the types line must both remain. They
            // are returned too, which puts the first data row at index 2.
            if (lines.Length < 2)
            {
                Debug.LogError("TableLoaderBase.LoadCSV(): CSV Format Invalid: " + resourcesPath);
                return null;
            }

            var success = BuildColumnIndex(lines, firstLine, secondLine);
            if (!success)
            {
                Debug.LogError("TableLoaderBase.LoadCSV(): CSV Format Invalid: " + resourcesPath);
                return null;
            }

            return lines;
        }

        protected Vector2 ReadVector2(string value)
        {
            // Invariant culture makes '.' the decimal mark whatever the device locale. Fewer than
            // two tokens throws, and extra tokens are ignored.
            var vectors = value.Split(Separator.BAR_SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
            var x = float.Parse(vectors[0], CultureInfo.InvariantCulture);
            var y = float.Parse(vectors[1], CultureInfo.InvariantCulture);
            return new Vector2(x, y);
        }

        protected Vector3 ReadVector3(string value)
        {
            var vectors = value.Split(Separator.BAR_SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
            var x = float.Parse(vectors[0], CultureInfo.InvariantCulture);
            var y = float.Parse(vectors[1], CultureInfo.InvariantCulture);
            var z = float.Parse(vectors[2], CultureInfo.InvariantCulture);
            return new Vector3(x, y, z);
        }

        protected List<string> ReadStringList(string value)
        {
            var tokens = value.Split(Separator.BAR_SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
            var list = new List<string>(tokens.Length);
            for (int i = 0; i < tokens.Length; ++i)
            {
                var token = tokens[i];
                // Empty entries are removed before trimming, so a token of only whitespace still
                // yields an empty string.
                list.Add(token.Trim());
            }

            return list;
        }

        protected HashSet<string> ReadStringSet(string value)
        {
            var tokens = value.Split(Separator.BAR_SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
            var set = new HashSet<string>();
            for (int i = 0; i < tokens.Length; ++i)
            {
                var token = tokens[i];
                set.Add(token.Trim());
            }

            return set;
        }

        protected T ReadEnum<T>(string str)
        {
            if (str.IsNullOrEmpty())
                return default;

            // Bar-joined names such as A|B become A,B before parsing.
            if (str.IndexOf('|') != -1)
            {
                str = str.Replace('|', ',');
            }

            var value = EnumEx.Parse(typeof(T), str, true);
            if (value == null)
            {
                Debug.LogWarning("Invalid String for " + typeof(T).Name + ": " + str);
                return default;
            }

            return (T)value;
        }

        private bool BuildColumnIndex(string[] lines, string firstLine, string secondLine)
        {
            var columns = firstLine.Split(Separator.COMMA_SEPARATORS);
            var types = secondLine.Split(Separator.COMMA_SEPARATORS);

            var firstLines = lines[0].Split(Separator.COMMA_SEPARATORS);
            var secondLines = lines[1].Split(Separator.COMMA_SEPARATORS);

            ColumnIndices = new List<int>(columns.Length);
            for (int i = 0; i < columns.Length; ++i)
            {
                var column = columns[i];
                var type = types[i];

                // Example: expected id,name against a file header name,id gives ColumnIndices [1,
                // 0]. The file may hold extra columns, but any missing name or type mismatch fails
                // the whole load.
                var index = Array.IndexOf(firstLines, column);
                if (index == -1)
                    return false;

                if (secondLines[index] != type)
                    return false;

                ColumnIndices.Add(index);
            }

            return true;
        }
    }
}
