// Stands in for SimpleJSON (JSONNode, JSONArray, JSONObject, ...): a small JSON tree that really parses and writes JSON text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public enum JSONNodeType { Array = 1, Object = 2, String = 3, Number = 4, NullValue = 5, Boolean = 6, None = 7 }

    public abstract class JSONNode : IEnumerable<JSONNode>
    {
        public abstract JSONNodeType Tag { get; }
        public virtual JSONNode this[int aIndex] { get => null; set { } }
        public virtual JSONNode this[string aKey] { get => null; set { } }
        public virtual string Value { get => ""; set { } }
        public virtual int Count => 0;
        public virtual bool IsNumber => false;
        public virtual bool IsString => false;
        public virtual bool IsBoolean => false;
        public virtual bool IsNull => false;
        public virtual bool IsArray => false;
        public virtual bool IsObject => false;

        public virtual void Add(string aKey, JSONNode aItem) { }
        public virtual void Add(JSONNode aItem) => Add("", aItem);
        public virtual JSONNode Remove(string aKey) => null;
        public virtual JSONNode Remove(int aIndex) => null;
        public virtual bool HasKey(string aKey) => false;
        public virtual IEnumerable<JSONNode> Children { get { yield break; } }
        public virtual IEnumerable<string> Keys { get { yield break; } }

        public virtual double AsDouble
        {
            get => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0.0;
            set => Value = value.ToString("R", CultureInfo.InvariantCulture);
        }
        public virtual int AsInt { get => (int)AsDouble; set => AsDouble = value; }
        public virtual float AsFloat { get => (float)AsDouble; set => AsDouble = value; }
        public virtual long AsLong
        {
            get => long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l) ? l : (long)AsDouble;
            set => Value = value.ToString(CultureInfo.InvariantCulture);
        }
        public virtual bool AsBool
        {
            get => bool.TryParse(Value, out var b) ? b : !string.IsNullOrEmpty(Value);
            set => Value = value ? "true" : "false";
        }
        public virtual JSONArray AsArray => this as JSONArray;
        public virtual JSONObject AsObject => this as JSONObject;

        public IEnumerator<JSONNode> GetEnumerator() => Children.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Writes only compact JSON. SimpleJSON also offers ToString(int) for indented text, which
        /// is absent here.
        /// </summary>
        public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }
        internal abstract void Write(StringBuilder sb);

        public static implicit operator JSONNode(string s) => s == null ? (JSONNode)JSONNull.CreateOrGet() : new JSONString(s);
        public static implicit operator string(JSONNode d) => d?.Value;
        public static implicit operator JSONNode(double n) => new JSONNumber(n);
        public static implicit operator double(JSONNode d) => d == null ? 0 : d.AsDouble;
        public static implicit operator JSONNode(float n) => new JSONNumber(n);
        public static implicit operator float(JSONNode d) => d == null ? 0 : d.AsFloat;
        public static implicit operator JSONNode(int n) => new JSONNumber(n);
        public static implicit operator int(JSONNode d) => d == null ? 0 : d.AsInt;
        public static implicit operator JSONNode(long n) => new JSONNumber(n);
        public static implicit operator long(JSONNode d) => d == null ? 0 : d.AsLong;
        public static implicit operator JSONNode(bool b) => new JSONBool(b);
        public static implicit operator bool(JSONNode d) => d != null && d.AsBool;

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aNull = a is null || a is JSONNull || a is JSONLazyCreator;
            bool bNull = b is null || b is JSONNull || b is JSONLazyCreator;
            if (aNull && bNull) return true;
            return !aNull && a.Equals(b);
        }
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        /// <summary>
        /// Only reference equality is used, and no subclass overrides it, so a string, number or
        /// bool node never equals an equal value (node == "x" is false). SimpleJSON's JSONString,
        /// JSONNumber and JSONBool compare their contents instead.
        /// </summary>
        public override bool Equals(object obj) => ReferenceEquals(this, obj);
        public override int GetHashCode() => base.GetHashCode();

        internal static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        /// <summary>Reads JSON text into a tree; throws FormatException on bad text.</summary>
        public static JSONNode Parse(string aJSON) => new Parser(aJSON).ParseDocument();

        sealed class Parser
        {
            readonly string s; int i;
            public Parser(string s) { this.s = s ?? ""; }

            public JSONNode ParseDocument()
            {
                Skip();
                if (i >= s.Length) return null;
                var v = ParseValue();
                Skip();
                if (i < s.Length) throw Error("unexpected text after the value");
                return v;
            }

            FormatException Error(string what) => new FormatException("JSON parse error at " + i + ": " + what);
            void Skip() { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

            JSONNode ParseValue()
            {
                Skip();
                if (i >= s.Length) throw Error("value expected");
                char c = s[i];
                if (c == '{') return ParseObject();
                if (c == '[') return ParseArray();
                if (c == '"') return new JSONString(ParseString());
                if (Match("true")) return new JSONBool(true);
                if (Match("false")) return new JSONBool(false);
                if (Match("null")) return JSONNull.CreateOrGet();
                // Strict here: a bare word other than true, false or null, or text that does not
                // parse as a number, throws FormatException. SimpleJSON's own parser instead keeps
                // an unquoted token that is not a number, bool or null as a string.
                return ParseNumber();
            }

            bool Match(string word)
            {
                if (string.CompareOrdinal(s, i, word, 0, word.Length) != 0) return false;
                i += word.Length; return true;
            }

            JSONObject ParseObject()
            {
                var o = new JSONObject(); i++;
                Skip();
                if (i < s.Length && s[i] == '}') { i++; return o; }
                while (true)
                {
                    Skip();
                    if (i >= s.Length || s[i] != '"') throw Error("key expected");
                    string key = ParseString();
                    Skip();
                    if (i >= s.Length || s[i] != ':') throw Error("':' expected");
                    i++;
                    o.Add(key, ParseValue());
                    Skip();
                    if (i < s.Length && s[i] == ',') { i++; continue; }
                    if (i < s.Length && s[i] == '}') { i++; return o; }
                    throw Error("',' or '}' expected");
                }
            }

            JSONArray ParseArray()
            {
                var a = new JSONArray(); i++;
                Skip();
                if (i < s.Length && s[i] == ']') { i++; return a; }
                while (true)
                {
                    a.Add(ParseValue());
                    Skip();
                    if (i < s.Length && s[i] == ',') { i++; continue; }
                    if (i < s.Length && s[i] == ']') { i++; return a; }
                    throw Error("',' or ']' expected");
                }
            }

            string ParseString()
            {
                var sb = new StringBuilder(); i++;
                while (i < s.Length)
                {
                    char c = s[i++];
                    if (c == '"') return sb.ToString();
                    if (c != '\\') { sb.Append(c); continue; }
                    if (i >= s.Length) break;
                    char e = s[i++];
                    switch (e)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u':
                            if (i + 4 > s.Length) throw Error("bad \\u escape");
                            sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber)); i += 4; break;
                        default: sb.Append(e); break;
                    }
                }
                throw Error("unterminated string");
            }

            JSONNode ParseNumber()
            {
                int start = i;
                while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
                if (start == i) throw Error("value expected");
                string text = s.Substring(start, i - start);
                if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) throw Error("bad number " + text);
                return new JSONNumber(d, text);
            }
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> list = new List<JSONNode>();
        public override JSONNodeType Tag => JSONNodeType.Array;
        public override bool IsArray => true;
        public override int Count => list.Count;

        public override JSONNode this[int aIndex]
        {
            get => aIndex < 0 || aIndex >= list.Count ? new JSONLazyCreator(this) : list[aIndex];
            set
            {
                value ??= JSONNull.CreateOrGet();
                if (aIndex < 0 || aIndex >= list.Count) list.Add(value); else list[aIndex] = value;
            }
        }
        public override JSONNode this[string aKey] { get => new JSONLazyCreator(this); set => list.Add(value ?? JSONNull.CreateOrGet()); }
        public override void Add(string aKey, JSONNode aItem) => list.Add(aItem ?? JSONNull.CreateOrGet());
        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= list.Count) return null;
            var n = list[aIndex]; list.RemoveAt(aIndex); return n;
        }
        public override IEnumerable<JSONNode> Children => list;

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int k = 0; k < list.Count; k++) { if (k > 0) sb.Append(','); list[k].Write(sb); }
            sb.Append(']');
        }
    }

    public class JSONObject : JSONNode
    {
        readonly List<KeyValuePair<string, JSONNode>> items = new List<KeyValuePair<string, JSONNode>>();
        public override JSONNodeType Tag => JSONNodeType.Object;
        public override bool IsObject => true;
        public override int Count => items.Count;

        int IndexOf(string key) => items.FindIndex(kv => kv.Key == key);

        public override JSONNode this[string aKey]
        {
            get { int k = IndexOf(aKey); return k >= 0 ? items[k].Value : new JSONLazyCreator(this, aKey); }
            set
            {
                value ??= JSONNull.CreateOrGet();
                int k = IndexOf(aKey);
                if (k >= 0) items[k] = new KeyValuePair<string, JSONNode>(aKey, value);
                else items.Add(new KeyValuePair<string, JSONNode>(aKey, value));
            }
        }
        public override JSONNode this[int aIndex]
        {
            get => aIndex < 0 || aIndex >= items.Count ? null : items[aIndex].Value;
            set { if (aIndex >= 0 && aIndex < items.Count) items[aIndex] = new KeyValuePair<string, JSONNode>(items[aIndex].Key, value ?? JSONNull.CreateOrGet()); }
        }
        public override void Add(string aKey, JSONNode aItem)
        {
            if (string.IsNullOrEmpty(aKey)) aKey = Guid.NewGuid().ToString();
            this[aKey] = aItem;
        }
        public override JSONNode Remove(string aKey)
        {
            int k = IndexOf(aKey);
            if (k < 0) return null;
            var n = items[k].Value; items.RemoveAt(k); return n;
        }
        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= items.Count) return null;
            var n = items[aIndex].Value; items.RemoveAt(aIndex); return n;
        }
        public override bool HasKey(string aKey) => IndexOf(aKey) >= 0;
        public override IEnumerable<JSONNode> Children { get { foreach (var kv in items) yield return kv.Value; } }
        public override IEnumerable<string> Keys { get { foreach (var kv in items) yield return kv.Key; } }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int k = 0; k < items.Count; k++)
            {
                if (k > 0) sb.Append(',');
                Quote(sb, items[k].Key); sb.Append(':'); items[k].Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONString : JSONNode
    {
        string data;
        public JSONString(string aData) { data = aData ?? ""; }
        public override JSONNodeType Tag => JSONNodeType.String;
        public override bool IsString => true;
        public override string Value { get => data; set => data = value ?? ""; }
        internal override void Write(StringBuilder sb) => Quote(sb, data);
    }

    public class JSONNumber : JSONNode
    {
        double data; string text;
        public JSONNumber(double aData) { data = aData; }
        internal JSONNumber(double aData, string aText) { data = aData; text = aText; }
        public override JSONNodeType Tag => JSONNodeType.Number;
        public override bool IsNumber => true;
        public override string Value
        {
            // Gives the text the number was parsed from until a new value is set. So 1.0 stays
            // "1.0", and a long beyond double precision keeps its digits for AsLong. SimpleJSON
            // instead always formats the stored double.
            get => text ?? data.ToString("R", CultureInfo.InvariantCulture);
            set { if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) { data = d; text = null; } }
        }
        public override double AsDouble { get => data; set { data = value; text = null; } }
        public override long AsLong
        {
            get => text != null && long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l) ? l : (long)data;
            set { data = value; text = value.ToString(CultureInfo.InvariantCulture); }
        }
        internal override void Write(StringBuilder sb) => sb.Append(Value);
    }

    public class JSONBool : JSONNode
    {
        bool data;
        public JSONBool(bool aData) { data = aData; }
        public override JSONNodeType Tag => JSONNodeType.Boolean;
        public override bool IsBoolean => true;
        public override string Value { get => data ? "true" : "false"; set { if (bool.TryParse(value, out var b)) data = b; } }
        public override bool AsBool { get => data; set => data = value; }
        internal override void Write(StringBuilder sb) => sb.Append(Value);
    }

    public class JSONNull : JSONNode
    {
        static readonly JSONNull instance = new JSONNull();
        public static JSONNull CreateOrGet() => instance;
        public override JSONNodeType Tag => JSONNodeType.NullValue;
        public override bool IsNull => true;
        public override string Value { get => "null"; set { } }
        public override bool AsBool { get => false; set { } }
        internal override void Write(StringBuilder sb) => sb.Append("null");
    }

    /// <summary>What a missing key or index gives: reads as empty, and becomes real in its parent when something is set on it.</summary>
    internal class JSONLazyCreator : JSONNode
    {
        JSONNode node; readonly string key;
        public JSONLazyCreator(JSONNode aNode, string aKey = null) { node = aNode; key = aKey; }
        public override JSONNodeType Tag => JSONNodeType.None;

        T Set<T>(T value) where T : JSONNode
        {
            if (node != null)
            {
                if (key == null) node.Add(value); else node[key] = value;
                node = null;
            }
            return value;
        }

        public override JSONNode this[int aIndex] { get => new JSONLazyCreator(this); set => Set(new JSONArray()).Add(value); }
        public override JSONNode this[string aKey] { get => new JSONLazyCreator(this, aKey); set { var o = Set(new JSONObject()); o[aKey] = value; } }
        public override void Add(JSONNode aItem) => Set(new JSONArray()).Add(aItem);
        public override void Add(string aKey, JSONNode aItem) => Set(new JSONObject()).Add(aKey, aItem);
        public override int AsInt { get => 0; set => Set(new JSONNumber(value)); }
        public override float AsFloat { get => 0f; set => Set(new JSONNumber(value)); }
        public override double AsDouble { get => 0.0; set => Set(new JSONNumber(value)); }
        public override long AsLong { get => 0L; set => Set(new JSONNumber(value)); }
        public override bool AsBool { get => false; set => Set(new JSONBool(value)); }
        public override JSONArray AsArray => Set(new JSONArray());
        public override JSONObject AsObject => Set(new JSONObject());
        internal override void Write(StringBuilder sb) => sb.Append("null");
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => JSONNode.Parse(aJSON);
    }
}
