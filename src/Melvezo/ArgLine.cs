/*
 * Splits a command-line string into a list of argument strings and joins them back. Parse starts a
 * token at the first non-whitespace character; a token that opens with a double quote runs through
 * whitespace until an unescaped quote is followed by whitespace, and AddToken then unwraps it and
 * unescapes \". The typed getters and setters convert single entries through StringConv or
 * ToString and address only positions that already exist. ToString re-quotes entries holding
 * whitespace or quotes so the joined text can be parsed again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public class ArgLine
    {
        /// <summary>
        /// Backing list read and written by every member; Parse clears it first, so a parsed line
        /// replaces anything added before.
        /// </summary>
        public List<string> Args = new List<String>();
        /// <summary>
        /// Characters that make ToString quote an entry; Parse itself splits on any
        /// char.IsWhiteSpace character, a wider set.
        /// </summary>
        private static readonly char[] SPECIAL_CHARS = { ' ', '\t', '\r', '\n', '"' }; 

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ArgLine()
        {
        }

        /// <summary>
        /// The arguments of a command line (see Parse).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ArgLine(string commandline)
        {
            Parse(commandline);
        }

        public int Count { [MethodImpl(MethodImplOptions.NoInlining)] get { return Args.Count; } }


        /// <summary>
        /// Works in one pass with args_start marking the current token's start (-1 between tokens).
        /// Example: run "a b" c gives run, a b and c, because the space after a follows no quote
        /// and so does not close the quoted token. It always returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Parse(string str)
        {
            Args.Clear();

            int args_start = -1;
            bool in_quote = false;
            int slen = str.Length;
            for (int index = 0; index < slen; index++)
            {
                char cur = str[index];
                if (args_start < 0)
                {
                    if (!char.IsWhiteSpace(cur))
                    {
                        args_start = index;
                        // Quoting depends only on a token's first character, so in a"b c the space
                        // still splits.
                        in_quote = "\"" == cur.ToString();
                    }
                }
                else
                {
                    if (char.IsWhiteSpace(cur))
                    {
                        if (in_quote)
                        {
                            // A quoted token needs at least two characters before the whitespace,
                            // so a lone quote cannot close itself, while "" followed by a space
                            // closes as an empty quoted token.
                            if (args_start + 1 < index)
                            {
                                // The closing quote must not be preceded by a backslash, so "a\"
                                // b" stays one token.
                                if (index > 1 && "\"" == str[index - 1].ToString() && "\\" != str[index - 2].ToString())
                                {
                                    AddToken(str.Substring(args_start, index - args_start));
                                    args_start = -1;
                                }
                            }
                        }
                        else
                        {
                            // 인자가 끝남.
                            AddToken(str.Substring(args_start, index - args_start));
                            args_start = -1;
                        }
                    }
                }
            }

            // Flushes the last token, including a quoted one that never closed.
            if (args_start >= 0)
            {
                AddToken(str.Substring(args_start, str.Length - args_start));
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasValueInPos(int index)
        {
            // Compares only against Count.
            return index < Args.Count ? true : false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetValue(int index)
        {
            // Returns null instead of throwing when index is at or past Count.
            return index >= Args.Count ? null : Args[index];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(string value)
        {
            Args.Add(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Insert(int index, string value)
        {
            Args.Insert(index, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Replace(int index, string value)
        {
            // Returns false rather than growing the list.
            if (index >= Args.Count)
                return false;

            Args[index] = value;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetBool(int index, bool defValue)
        {
            // This and the other typed getters index Args directly, so an index past the end
            // throws instead of yielding defValue.
            return StringConv.ToBool(Args[index], defValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set(int index, bool value)
        {
            // Each Set overload writes through the indexer, so the position must already exist;
            // nothing is appended.
            this[index] = value.ToString();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetInt(int index, int defValue)
        {
            return StringConv.ToInt(Args[index], defValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set(int index, int value)
        {
            this[index] = value.ToString();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetLong(int index, long defValue)
        {
            return StringConv.ToLong(Args[index], defValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set(int index, long value)
        {
            this[index] = value.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public float GetFloat(int index, float defValue)
        {
            return StringConv.ToFloat(Args[index], defValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set(int index, float value)
        {
            // float and double ToString use the current culture, so the stored text can differ
            // between machines.
            this[index] = value.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetDouble(int index, double defValue)
        {
            return StringConv.ToDouble(Args[index], defValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set(int index, double value)
        {
            this[index] = value.ToString();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public T GetEnum<T>(int index, T defValue)
        {
            return StringConv.ToEnum<T>(Args[index], defValue, false);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetEnum<T>(int index, T value)
        {
            this[index] = value.ToString();
        }

        

        /// <summary>
        /// Each entry is trimmed first, losing leading and trailing whitespace. An entry containing
        /// a SPECIAL_CHARS character gets its quotes escaped as \" and is then wrapped by
        /// DecorateQuote, mirroring what AddToken reverses.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < Args.Count; i++)
            {
                string value = Args[i];
                if (sb.Length > 0)
                    sb.Append(' ');

                value = value.Trim();
                if (value.IndexOfAny(SPECIAL_CHARS) >= 0)
                {
                    value = value.Replace("\"", "\\\"");
                    value = value.DecorateQuote('\"');
                }
                sb.Append(value);
            }
            return sb.ToString();
        }


        public string this[int index]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Args[index]; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Args[index] = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddToken(string arg)
        {
            // Unquoted tokens are stored as written; only quoted ones get \" turned back into a
            // quote.
            if (arg.IsQuoted('\"'))
            {
                arg = arg.UndecorateQuote('\"');
                arg = arg.Replace("\\\"", "\"");
            }
            Args.Add(arg);
        }


    }
}
