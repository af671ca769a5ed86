/*
 * Extension methods for hand-written deserialisers that walk a Newtonsoft JsonTextReader one token
 * at a time. Each method inspects the token the reader is currently on, and when it consumes that
 * token it calls Read, so the reader then sits on the next token. A caller must therefore call
 * Read once before using the first helper. The strict readers throw an Exception that carries the
 * line and position, while the End, Peek and Check variants return bool and leave the reader in
 * place on a mismatch. FindProperty and ScanEndObject skip forward by depth, and the ScanProperty
 * overloads pair that search with a ReadProperty call.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;

namespace Melvezo {
    public static class JsonTextReaderExtMethod {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReadStartObject(this JsonTextReader r) {
            if(r.TokenType != JsonToken.StartObject)
                throw new Exception("JsonTextReaderExtMethod.ReadStartObject(): Fail to read JsonToken.StartObject at " + r.LineNumber + " / " + r.LinePosition);
            r.Read();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReadEndObject(this JsonTextReader r) {
            if(r.TokenType != JsonToken.EndObject) 
                throw new Exception("JsonTextReaderExtMethod.ReadEndObject()(): Fail to read JsonToken.EndObject at " + r.LineNumber + " / " + r.LinePosition);
            r.Read();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BeginObject(this JsonTextReader r) {
            if(r.TokenType != JsonToken.StartObject) 
                throw new Exception("JsonTextReaderExtMethod.BeginObject(): Fail to read JsonToken.StartObject at " + r.LineNumber + " / " + r.LinePosition);
            r.Read();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EndObject(this JsonTextReader r) {
            // Returns false without moving, so a caller can loop with while(!r.EndObject()) over
            // the properties; true means the EndObject was consumed.
            if(r.TokenType != JsonToken.EndObject) return false;
            r.Read();
            return true;
        }

        // 다음 객체로 이동
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ScanEndObject(this JsonTextReader r) {
            // Newtonsoft gives a StartObject and its matching EndObject the same depth. ln and lp
            // keep the start position, so the error names where the scan began, not where the
            // input ran out.
            int d = r.Depth; int ln = r.LineNumber, lp = r.LinePosition;
            // Inside an object, the enclosing EndObject sits one level above the start token.
            if(r.TokenType != JsonToken.StartObject && r.TokenType != JsonToken.EndObject) d--;
            while (true) {
                // Example: starting on property "a" at depth 1 of the root object, d becomes 0. A
                // nested object under "a" closes at depth 1 and is skipped. The root's EndObject
                // at depth 0 ends the loop and is consumed, which leaves the reader on the token
                // after the object.
                if(r.TokenType == JsonToken.EndObject && r.Depth <= d) {
                    r.Read();
                    break;
                }
                else if(r.TokenType == JsonToken.None || r.TokenType == JsonToken.EndConstructor)
                    throw new Exception("JsonTextReaderExtMethod.ScanEndObject(): Invalid Format: " + ln + " / " + lp);
                else {
                    // Every other token, including deeper EndObjects, is stepped over; running out
                    // of input (None) raises the error instead.
                    r.Read();
                    continue;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool PeekStartObject(this JsonTextReader r) {
            return r.TokenType == JsonToken.StartObject;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReadStartArray(this JsonTextReader r) {
            if(r.TokenType != JsonToken.StartArray) 
                throw new Exception("JsonTextReaderExtMethod.ReadStartArray(): Fail to read JsonToken.StartArray at " + r.LineNumber + " / " + r.LinePosition);
            r.Read();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReadEndArray(this JsonTextReader r) {
            if(r.TokenType != JsonToken.EndArray) 
                throw new Exception("JsonTextReaderExtMethod.ReadEndArray(): Fail to read JsonToken.EndArray at " + r.LineNumber + " / " + r.LinePosition);
            r.Read();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BeginArray(this JsonTextReader r) {
            if(r.TokenType != JsonToken.StartArray) 
                throw new Exception("JsonTextReaderExtMethod.ReadStartArray(): Fail to read JsonToken.StartArray at " + r.LineNumber + " / " + r.LinePosition);
            r.Read();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EndArray(this JsonTextReader r) {
            // Array counterpart of EndObject: false leaves the reader in place, and true consumes
            // the EndArray.
            if(r.TokenType != JsonToken.EndArray) return false;
            r.Read();
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReadPropertyName(this JsonTextReader r) {
            // After the name is taken, the reader is advanced onto that property's value, for
            // example a StartObject for a nested object.
            if(r.TokenType != JsonToken.PropertyName)
                throw new Exception("JsonTextReaderExtMethod.ReadPropertyName(): No property name: " + r.LineNumber + " / " + r.LinePosition);
            string name = r.Value as string;
            r.Read();
            return name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReadProperty<T>(this JsonTextReader r, string key, out T value) {
            value = default(T);
            // Matches only when the current token is this exact key, with no searching, so callers
            // must read properties in document order or use ScanProperty.
            if(r.TokenType == JsonToken.PropertyName && r.Value.Equals(key)) {
                if(r.Read()) {
                    // A JSON null leaves value at default(T) and is consumed, so a null never
                    // throws.
                    if(r.Value == null && r.TokenType == JsonToken.Null) {
                        r.Read();
                        return;
                    }
                    // Newtonsoft reports JSON integers as long and JSON reals as double, so T must
                    // match those boxed types. The int overloads below rely on this.
                    if(r.Value is T) {
                        value = (T)r.Value;
                        r.Read();
                        return;
                    }
                }
            }
            // Reached on a wrong key, a missing value or a type mismatch. In the last case the
            // name has already been consumed, so the reported position is that of the value token.
            throw new Exception("JsonTextReaderExtMethod.ReadProperty(): No such property: " + key + " / " + r.LineNumber + " / " + r.LinePosition);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReadProperty(this JsonTextReader r, string key, out int value) {
            long temp;
            r.ReadProperty<long>(key, out temp);
            // In the default unchecked context, a long outside int range keeps only its low 32
            // bits; for example, 4294967297 becomes 1.
            value = (int)temp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReadProperty(this JsonTextReader r, string key, out float value) {
            Double temp;
            // Goes through ReadNumberProperty, so integer and real tokens are both accepted; for
            // example, 3 and 3.5 give 3f and 3.5f, and a null gives 0f.
            if(!ReadNumberProperty(r, key, out temp, 0.0))
                throw new Exception("JsonTextReaderExtMethod.ReadProperty(): No such property: " + key + " / " + r.LineNumber + " / " + r.LinePosition);
            value = (float)temp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReadProperty<T>(this JsonTextReader r, string key, out T value, T defaultValue) {
            value = defaultValue;
            // Never throws: on a different key the reader is left untouched and value keeps
            // defaultValue.
            if(r.TokenType == JsonToken.PropertyName && r.Value.Equals(key)) {
                bool b = r.Read();
                if(b) {
                    if(r.Value == null && r.TokenType == JsonToken.Null) {
                        r.Read();
                        return;
                    }
                    // On a type mismatch, value stays defaultValue, but the property name has
                    // already been consumed, so the reader is left on the unread value token.
                    if(r.Value is T) {
                        value = (T)r.Value;
                        r.Read();
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReadProperty(this JsonTextReader r, string key, out int value, int defaultValue) {
            long temp;
            r.ReadProperty<long>(key, out temp, defaultValue);
            value = (int)temp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReadProperty(this JsonTextReader r, string key, out float value, float defaultValue) {
            Double temp;
            // The bool result is ignored, so a missing key, a null and a non-number all yield
            // defaultValue.
            ReadNumberProperty(r, key, out temp, defaultValue);
            value = (float)temp;
        }

        /// <summary>
        /// Returns true when the named property held a number or null and was consumed. Returns
        /// false otherwise; if the name matched, the reader is then on the value token.
        /// </summary>
        private static bool ReadNumberProperty(JsonTextReader r, string key, out double value, double defaultValue) {
            value = defaultValue;
            if(r.TokenType == JsonToken.PropertyName && r.Value.Equals(key) && r.Read()) {
                if(r.Value == null && r.TokenType == JsonToken.Null) {
                    r.Read();
                    return true;
                }
                if(r.Value is double || r.Value is long) {
                    value = Convert.ToDouble(r.Value);
                    r.Read();
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool FindProperty(this JsonTextReader r, string key) {
            // Only properties at the start token's depth match, so the properties of nested
            // objects, which sit deeper, are skipped. The reader should start on a property name
            // of the object being searched; the search runs forward only, so earlier properties
            // are never found.
            int d = r.Depth; int ln = r.LineNumber, lp = r.LinePosition;
            if(r.TokenType == JsonToken.EndObject) return false;
            while(true) {
                // On a match, the reader stays on the PropertyName so that ReadProperty or
                // BeginProperty can consume it.
                if(r.TokenType == JsonToken.PropertyName && r.Depth == d && r.Value.Equals(key)) {
                    break;
                }
                else if(r.TokenType == JsonToken.EndObject && r.Depth < d) {
                    // The enclosing object closed without the key. The reader is left on that
                    // EndObject, so a following EndObject or ReadEndObject call still consumes it.
                    return false;
                }
                else if(r.TokenType == JsonToken.None || r.TokenType == JsonToken.EndConstructor) {
                    throw new Exception("JsonTextReaderExtMethod.FindProperty(): Invalid Format: " + ln + " / " + lp);
                }
                else {
                    r.Read();
                    continue;
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ScanProperty<T>(this JsonTextReader r, string key, out T value) {
            value = default(T);
            // If the property is found but its value is not a T, ReadProperty still throws.
            if(!r.FindProperty(key)) return false;
            r.ReadProperty<T>(key, out value);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ScanProperty(this JsonTextReader r, string key, out int value) {
            long temp;
            // Searched as long because integers are boxed as long, then narrowed in the same way
            // as ReadProperty's int overload.
            if(r.ScanProperty<long>(key, out temp)) {
                value = (int)temp;
                return true;
            }
            value = 0;
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ScanProperty(this JsonTextReader r, string key, out float value) {
            value = 0f;
            if(!r.FindProperty(key)) return false;
            r.ReadProperty(key, out value);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ScanProperty(this JsonTextReader r, string key) {
            if(!r.FindProperty(key)) return false;
            // Leaves the reader on the property's value, typically a StartObject or StartArray for
            // the caller to descend into.
            r.BeginProperty(key);
            return true;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BeginProperty(this JsonTextReader r, string key) {
            if(r.TokenType == JsonToken.PropertyName && r.Value.Equals(key)) {
                r.Read();
                return;
            }
            throw new Exception("JsonTextReaderExtMethod.BeginProperty(): No such Property: " + key + " / " + r.LineNumber + " / " + r.LinePosition);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckPropertyName(this JsonTextReader r, string key) {
            return r.TokenType == JsonToken.PropertyName && r.Value.Equals(key);
        }
    }
}
