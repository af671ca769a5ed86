/*
 * Loads JSON assets through BundleResources and deserializes them with Newtonsoft.Json, and saves
 * objects as indented JSON text files. Load paths have any ".json" suffix removed before lookup,
 * while Save appends one when missing. Load reads plain text; LoadEncoded reads a TextAsset,
 * decrypts it with AES.Decrypt128 and AES.KEY, then deserializes. The public overloads differ only
 * in how deserialization is set up and pass a lambda into a shared private core, and every load
 * returns null when nothing is found.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Newtonsoft.Json;
using Sirenix.Utilities;
using UnityEngine;

namespace IxmeZa
{
    public static class JsonAsset
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T Load<T>(string assetPath, bool occurErrorFileNotFound = false) where T : class
        {
            T ret = null;

            // Compares case-insensitively and removes the last 5 characters, e.g.
            // "data/items.JSON" (15 chars) becomes "data/items".
            if (assetPath.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
                assetPath = assetPath.Substring(0, assetPath.Length - 5);
            var text = BundleResources.LoadText(assetPath);
            // A null text counts as "not found" and leaves ret null; an empty string would still
            // be passed to the deserializer.
            if (text != null)
                ret = JsonConvert.DeserializeObject<T>(text);
            else
            {
                // Only this overload can log a missing file, and only when the caller asks for it;
                // the result is null either way.
                if (occurErrorFileNotFound)
                {
                    Debug.LogError(assetPath + " 파일을 찾을 수 없습니다.");
                }
            }
            
            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T Load<T>(string assetPath, params JsonConverter[] jsonConverters) where T : class
        {
            // Builds a deserializer that uses the given converters and hands it to the private
            // core below.
            return Load<T>(assetPath, text =>
            {
                return JsonConvert.DeserializeObject<T>(text, jsonConverters);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T Load<T>(string assetPath, JsonSerializerSettings jsonSettings) where T : class
        {
            return Load<T>(assetPath, text =>
            {
                return JsonConvert.DeserializeObject<T>(text, jsonSettings);
            });
        }

        /// <summary>
        /// Shared core of the converter and settings overloads; on a missing file it returns null
        /// without logging.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static T Load<T>(string assetPath, Func<string, T> deserializeFunc) where T : class
        {
            T ret = null;

            if (assetPath.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
                assetPath = assetPath.Substring(0, assetPath.Length - 5);
            var text = BundleResources.LoadText(assetPath);
            if (text != null)
                ret = deserializeFunc(text);

            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T LoadEncoded<T>(string assetPath, params JsonConverter[] jsonConverters) where T : class
        {
            return LoadEncoded<T>(assetPath, (text) =>
            {
                return JsonConvert.DeserializeObject<T>(text, jsonConverters);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T LoadEncoded<T>(string assetPath, JsonSerializerSettings jsonSettings) where T : class
        {
            return LoadEncoded<T>(assetPath, (text) =>
            {
                return JsonConvert.DeserializeObject<T>(text, jsonSettings);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static T LoadEncoded<T>(string assetPath, Func<string, T> deserializeFunc) where T : class
        {
            T ret = null;

            if (assetPath.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
                assetPath = assetPath.Substring(0, assetPath.Length - 5);
            // Loads the asset as a TextAsset rather than through LoadText, because the stored text
            // is ciphertext.
            var textAsset = BundleResources.Load<TextAsset>(assetPath);
            if (textAsset != null)
            {
                string text = AES.Decrypt128(textAsset.text, AES.KEY);
                // A null result from decryption is treated like a missing asset and gives null.
                if (text != null)
                    ret = deserializeFunc(text);
            }

            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Save<T>(string assetPath, T data, JsonSerializerSettings setting = null, params JsonConverter[] converters)
        {
            // Defaults are built only when no settings are passed: nulls are omitted and output is
            // indented. The converters argument is used only in this case and is ignored when the
            // caller supplies settings.
            if (setting == null)
            {
                setting = new JsonSerializerSettings();
                setting.NullValueHandling = NullValueHandling.Ignore;
                setting.Formatting = Formatting.Indented;
                if (converters != null && converters.Length > 0)
                {
                    // Adds to an existing converter list, otherwise uses the converters array
                    // itself as the list.
                    if (setting.Converters != null)
                        setting.Converters.AddRange(converters);
                    else
                        setting.Converters = converters;
                }
            }

            if (assetPath.EndsWith(".json", StringComparison.OrdinalIgnoreCase) == false)
                assetPath += ".json";

            var json = JsonConvert.SerializeObject(data, setting);
            // The result of SaveTextFile is returned unchanged as the success flag.
            return Melvezo.ResourcesEx.SaveTextFile(assetPath, json, null);
        }
    }
}
