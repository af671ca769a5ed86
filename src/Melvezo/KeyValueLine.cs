/*
 * Holds string keys and string values, and converts them to and from one text line of key=value
 * pairs and to and from an object's fields. Parse fills the dictionary from text, ToString writes
 * it back out, and the typed getters and setters convert single entries. Serialize copies every
 * field listed by KeyValueLineParser.GetClassInfo into a new line, and Deserialize writes matching
 * entries back into fields, so both directions depend on the same cached field list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;

namespace Melvezo
{
    public class KeyValueLine
    {
        public Dictionary<string, string> KeyValues = new Dictionary<string, string>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public KeyValueLine() { }

        /// <summary>
        /// Returns false only when the text has no '=' at all, and because the dictionary is
        /// cleared first, a false result leaves it empty. A piece that cannot be split on '=', or
        /// whose key or value is empty, is skipped and does not make the parse fail.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Parse(string str)
        {
            KeyValues.Clear();

            // Only one '=' is needed anywhere in the text, so a line with one good pair among
            // malformed pieces still passes this check.
            if (!IsValidFormat(str)) {
                return false;
            }

            string[] sArray = str.Split(Separator.COMMA_SEPARATORS, StringSplitOptions.RemoveEmptyEntries);

            foreach (string sub in sArray)
            { 
                if(!sub.SliceWithTrim('=', out string key, out string value))
                    continue;

                if (key.IsNullOrEmpty() || value.IsNullOrEmpty())
                    continue;

                KeyValues.AddOrUpdate(key, value);
            }

            return true;
        }

        public string this[string key]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return KeyValues.GetOrDefault(key); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { KeyValues.AddOrUpdate(key, value); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ContainKey(string key) => KeyValues.ContainsKey(key);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetValue(string key, out string value) => KeyValues.TryGetValue(key, out value);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(string key, string value) => KeyValues.Add(key, value);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddOrUpdate(string key, string value) => KeyValues.AddOrUpdate(key, value);

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsValidFormat(string str)
        {
            var i = str.IndexOf('=');
            if (i == -1)
                return false;

            return true;
        }

        #region Operator

        /// <summary>
        /// Each typed getter reads through the dictionary indexer, so the key must already be
        /// present; a missing key throws KeyNotFoundException, and defValue is only handed on to
        /// the value conversion.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetBool(string key, bool defValue) => KeyValues[key].ToBool(defValue);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set(string key, bool value) => this[key] = value.ToString();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetInt(string key, int defValue) => KeyValues[key].ToInt(defValue);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set(string key, int value) => this[key] = value.ToString();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetLong(string key, long defValue) => KeyValues[key].ToLong(defValue);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set(string key, long value) => this[key] = value.ToString();

        /// <summary>
        /// Float and double are read and written with the invariant culture, so a value such as 1.5
        /// round-trips through Set and Get whatever the current culture's decimal separator is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public float GetFloat(string key, float defValue) => float.TryParse(KeyValues[key], NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : defValue;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set(string key, float value) => this[key] = value.ToString(CultureInfo.InvariantCulture);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetDouble(string key, double defValue) => double.TryParse(KeyValues[key], NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : defValue;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set(string key, double value) => this[key] = value.ToString(CultureInfo.InvariantCulture);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public T GetEnum<T>(string key, T defValue) => KeyValues[key].ToEnum(defValue);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetEnum<T>(string key, T value) => this[key] = value.ToString();

        #endregion

        #region ToString

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString() => ToString(false);

        /// <summary>
        /// Pairs are written in the dictionary's enumeration order, with a separator before every
        /// pair except the first: the entries a=1 and b=2 give "a=1,b=2", or "a=1, b=2" when
        /// addSpace is true. Keys and values are written unescaped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ToString(bool addSpace)
        {
            var sb = new StringBuilder();
            foreach(var pair in KeyValues)
            {
                if (sb.Length > 0)
                {
                    sb.Append(',');

                    if (addSpace)
                        sb.Append(' ');
                }

                sb.Append(pair.Key);
                sb.Append('=');
                sb.Append(pair.Value);
            }

            return sb.ToString();
        }

        #endregion

        // Serializer / Deserializer -----------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static KeyValueLine Serialize(object obj)
        {
            // Uses the runtime type of obj, so a derived object is read with its own fields.
            // String fields must pass IsValidString, because a ',' or '=' inside a value would
            // split it differently when the line is parsed again. Float and double use invariant
            // text to match what Deserialize parses.
            var type = obj.GetType();
            var classInfo = KeyValueLineParser.GetClassInfo(type);
            if (!classInfo.IsSerializable)
                throw new Exception("Unserializable type: " + classInfo.Type);

            var kvLine = new KeyValueLine();

            foreach (var fi in classInfo.Fields)
            {
                string value;

                object rawValue = fi.GetValue(obj);
                if (fi.FieldType == typeof(string))
                {
                    value = (string)rawValue;
                    if (!KeyValueLineParser.IsValidString(value))
                        throw new Exception("Invalid string value: " + fi.DumpString());
                }
                else
                    value = rawValue is float f ? f.ToString(CultureInfo.InvariantCulture) : rawValue is double d ? d.ToString(CultureInfo.InvariantCulture) : rawValue.ToString();

                kvLine[fi.Name] = value;
            }

            return kvLine;
        }

        /// <summary>
        /// Fields with no matching key keep the values set by T's parameterless constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T Deserialize<T>(KeyValueLine kvLine) where T : new()
        {
            var obj = new T();
            return Deserialize(kvLine, obj);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T Deserialize<T>(KeyValueLine kvLine, T obj)
        {
            // Fields are set on one boxed copy so that a value-type T can be filled through
            // FieldInfo.SetValue; for a struct, only the returned value holds the changes, not the
            // caller's variable.
            object boxed = obj;
            var type = typeof(T);
            var classInfo = KeyValueLineParser.GetClassInfo(type);
            if (!classInfo.IsSerializable)
                throw new Exception("Unserializable type: " + classInfo.Type);

            foreach (var fi in classInfo.Fields)
            {
                string fieldName = fi.Name;
                string value;
                // A field whose name is absent from the line is left unchanged.
                if (!kvLine.TryGetValue(fieldName, out value))
                    continue;

                if (fi.FieldType == typeof(string))
                {
                    fi.SetValue(boxed, value);
                    continue;
                }

                // A float or double that fails to parse becomes 0 rather than keeping its current
                // value; all other non-string types go through StringConv.To.
                object typedValue = fi.FieldType == typeof(float) ? float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0f
                    : fi.FieldType == typeof(double) ? double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0d
                    : StringConv.To(fi.FieldType, value);
                fi.SetValue(boxed, typedValue);
            }

            return (T)boxed;
        }
    }
}
