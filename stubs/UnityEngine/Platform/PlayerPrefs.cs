// Stand-in for UnityEngine.PlayerPrefs: key/value store kept in a JSON file under UnityStandIn.Engine.DataRoot.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityStandIn;

namespace UnityEngine
{

    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> s_Values;
        private static readonly object s_Lock = new object();

        private static string FilePath => Path.Combine(Engine.DataRoot, "PlayerPrefs.json");

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, JsonElement>();
                try
                {
                    if (File.Exists(FilePath))
                        s_Values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) ?? s_Values;
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message); }
                return s_Values;
            }
        }

        private static void Set(string key, object value)
        {
            lock (s_Lock) Values[key] = JsonSerializer.SerializeToElement(value);
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue)
        {
            lock (s_Lock)
            {
                if (!Values.TryGetValue(key, out var v) || v.ValueKind != JsonValueKind.Number) return defaultValue;
                return v.TryGetInt32(out int i) ? i : (int)v.GetDouble();
            }
        }
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue)
        {
            lock (s_Lock) return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? (float)v.GetDouble() : defaultValue;
        }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue)
        {
            lock (s_Lock) return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }

        public static bool HasKey(string key) { lock (s_Lock) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_Lock) Values.Remove(key); }
        public static void DeleteAll() { lock (s_Lock) Values.Clear(); }

        public static void Save()
        {
            lock (s_Lock)
            {
                try
                {
                    Directory.CreateDirectory(Engine.DataRoot);
                    File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not write " + FilePath + ": " + e.Message); }
            }
        }

        /// <summary>Forgets the in-memory values (the file is read again on next use).</summary>
        internal static void ResetInMemory() { lock (s_Lock) s_Values = null; }
    }
}
