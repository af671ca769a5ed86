/*
 * Serializes a Unity Gradient to JSON and back as an object with alphaKeys, colorKeys and mode
 * properties. Each key is written as a bare array of floats, so WriteJson and ReadJson must agree
 * on the position of every value.
 */
namespace IxmeZa {
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System;

    using Newtonsoft.Json.Linq;
    using Newtonsoft.Json;
    using UnityEngine;

    public class GradientJsonConverter : JsonConverter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool CanConvert(Type type)
        {
            return type == typeof(Gradient);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Gradient gradient = value as Gradient;

            writer.WriteStartObject();
            writer.WritePropertyName("alphaKeys");
            writer.WriteStartArray();
            // Each alpha key becomes [alpha, time], so full opacity at the midpoint is written as
            // [1, 0.5].
            for (int ii = 0; ii < gradient.alphaKeys.Length; ii++)
            {
                var alphaKey = gradient.alphaKeys[ii];

                writer.WriteStartArray();
                writer.WriteValue(alphaKey.alpha);
                writer.WriteValue(alphaKey.time);
                writer.WriteEndArray();
            }
            writer.WriteEndArray();

            writer.WritePropertyName("colorKeys");
            writer.WriteStartArray();
            for (int ii = 0; ii < gradient.colorKeys.Length; ii++)
            {
                var colorKey = gradient.colorKeys[ii];

                // Each color key becomes [r, g, b, a, time], so an opaque red key at 0.25 is
                // written as [1, 0, 0, 1, 0.25].
                writer.WriteStartArray();
                writer.WriteValue(colorKey.color.r);
                writer.WriteValue(colorKey.color.g);
                writer.WriteValue(colorKey.color.b);
                writer.WriteValue(colorKey.color.a);
                writer.WriteValue(colorKey.time);
                writer.WriteEndArray();
            }

            writer.WriteEndArray();

            writer.WritePropertyName("mode");
            // The mode is stored as the enum's integer rather than its name, and ReadJson casts it
            // back the same way.
            writer.WriteValue((int)gradient.mode);

            writer.WriteEndObject();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            Gradient ret = new Gradient();

            // Loading the whole object first lets the properties be read by name in any order.
            JObject jsonObject = JObject.Load(reader);

            // A missing property yields a null token here, and the ToObject call then fails. Inner
            // arrays with fewer than two alpha values or five color values fail at the index reads
            // below.
            var alphaKeysJson = jsonObject["alphaKeys"].ToObject<float[][]>();
            var colorKeysJson = jsonObject["colorKeys"].ToObject<float[][]>();

            var mode = (GradientMode)jsonObject["mode"].ToObject<int>();

            List<GradientAlphaKey> a = new List<GradientAlphaKey>();
            List<GradientColorKey> c = new List<GradientColorKey>();

            foreach(var alphaKeyJson in alphaKeysJson)
            {
                // The indices follow the write order: alpha first, then time.
                a.Add(new GradientAlphaKey(alphaKeyJson[0], alphaKeyJson[1]));
            }

            foreach (var colorKeyJson in colorKeysJson)
            {
                c.Add(new GradientColorKey(new Color(colorKeyJson[0], colorKeyJson[1], colorKeyJson[2], colorKeyJson[3]), colorKeyJson[4]));
            }

            // The lists are converted to arrays because the Gradient key properties take arrays.
            ret.alphaKeys = a.ToArray();
            ret.colorKeys = c.ToArray();
            ret.mode = mode;

            return ret;
        }
    }
}
