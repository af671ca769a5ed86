/*
 * Extension methods that write JSON through a Newtonsoft JsonWriter, pairing a property name with
 * the value or container that follows it. Unity Vector2, Vector3, Vector4 and Quaternion values
 * are written as nested objects, with one float property per component named x, y, z and w.
 * WriteObject writes them as bare values, and WriteProperty writes them under a key. The Start
 * helpers open a named object or array that the caller must close with the matching WriteEnd call.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo {
    public static class JsonWriterExtMethod {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteStartObject(this JsonWriter w, string propertyName) {
            // Writes the name and an opening brace and leaves the object open; the caller writes
            // its properties and then calls WriteEndObject.
            w.WritePropertyName(propertyName);
            w.WriteStartObject();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteStartArray(this JsonWriter w, string propertyName) {
            w.WritePropertyName(propertyName);
            w.WriteStartArray();
        }

        /////////////// WriteObject ///////////////
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteObject(this JsonWriter w, Vector2 v) {
            w.WriteStartObject();
            w.WriteProperty<float>("x", v.x);
            w.WriteProperty<float>("y", v.y);
            w.WriteEndObject();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteObject(this JsonWriter w, Vector3 v) {
            w.WriteStartObject();
            w.WriteProperty<float>("x", v.x);
            w.WriteProperty<float>("y", v.y);
            w.WriteProperty<float>("z", v.z);
            w.WriteEndObject();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteObject(this JsonWriter w, Vector4 v) {
            w.WriteStartObject();
            w.WriteProperty<float>("x", v.x);
            w.WriteProperty<float>("y", v.y);
            w.WriteProperty<float>("z", v.z);
            w.WriteProperty<float>("w", v.w);
            w.WriteEndObject();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteObject(this JsonWriter w, Quaternion q) {
            w.WriteStartObject();
            w.WriteProperty<float>("x", q.x);
            w.WriteProperty<float>("y", q.y);
            w.WriteProperty<float>("z", q.z);
            w.WriteProperty<float>("w", q.w);
            w.WriteEndObject();
        }

        /////////////// WriteProperty ///////////////
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteProperty<T>(this JsonWriter w, string key, T value) {
            // Boxing the value makes WriteValue(object) choose the JSON form from its runtime
            // type. For Vector2, Vector3, Vector4 and Quaternion arguments, overload resolution
            // prefers the non-generic overloads below, so those values are written as nested
            // objects instead.
            w.WritePropertyName(key); w.WriteValue((object)value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteProperty(this JsonWriter w, string key, Vector2 v) {
            // Same layout as WriteObject(Vector2), but preceded by the key, so it can only be used
            // where a property name is expected, inside an open object.
            w.WritePropertyName(key);
            w.WriteStartObject();
            w.WriteProperty<float>("x", v.x);
            w.WriteProperty<float>("y", v.y);
            w.WriteEndObject();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteProperty(this JsonWriter w, string key, Vector3 v) {
            w.WritePropertyName(key);
            w.WriteStartObject();
            w.WriteProperty<float>("x", v.x);
            w.WriteProperty<float>("y", v.y);
            w.WriteProperty<float>("z", v.z);
            w.WriteEndObject();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteProperty(this JsonWriter w, string key, Vector4 v) {
            w.WritePropertyName(key);
            w.WriteStartObject();
            w.WriteProperty<float>("x", v.x);
            w.WriteProperty<float>("y", v.y);
            w.WriteProperty<float>("z", v.z);
            w.WriteProperty<float>("w", v.w);
            w.WriteEndObject();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteProperty(this JsonWriter w, string key, Quaternion q) {
            w.WritePropertyName(key);
            w.WriteStartObject();
            w.WriteProperty<float>("x", q.x);
            w.WriteProperty<float>("y", q.y);
            w.WriteProperty<float>("z", q.z);
            w.WriteProperty<float>("w", q.w);
            w.WriteEndObject();
        }

        /////////////// WriteArray ///////////////
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteArray(this JsonWriter w, string key, List<string> v) {
            w.WritePropertyName(key);
            w.WriteStartArray();

            // An empty list gives []. A null list throws in the foreach after the name and the
            // StartArray have been written, which leaves the writer inside an open array.
            foreach (var val in v) {
                w.WriteValue(val);
            }

            w.WriteEndArray();
        }
    }
}
