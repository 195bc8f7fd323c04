// Stand-in for UnityEngine.PlayerPrefs: key/value settings kept in a JSON file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    try
                    {
                        var s_Raw = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath));
                        foreach (var kv in s_Raw)
                        {
                            if (kv.Value.ValueKind == JsonValueKind.String) s_Values[kv.Key] = kv.Value.GetString();
                            else if (kv.Value.TryGetInt32(out int i) && kv.Value.GetRawText().IndexOfAny(new[] { '.', 'E', 'e' }) < 0) s_Values[kv.Key] = i;
                            else s_Values[kv.Key] = (float)kv.Value.GetDouble();
                        }
                    }
                    catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot read " + FilePath + ": " + e.Message); }
                }
                return s_Values;
            }
        }

        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Values[key] = value; Save(); }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out object v) ? (v is float f ? f : v is int i ? i : defaultValue) : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save()
        {
            using (var ms = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (var kv in Values)
                    {
                        if (kv.Value is int i) w.WriteNumber(kv.Key, i);
                        else if (kv.Value is float f)
                        {
                            string t = f.ToString("R", CultureInfo.InvariantCulture);
                            if (float.IsNaN(f) || float.IsInfinity(f)) t = "0.0";
                            else if (t.IndexOfAny(new[] { '.', 'E' }) < 0) t += ".0";
                            w.WritePropertyName(kv.Key); w.WriteRawValue(t);
                        }
                        else w.WriteString(kv.Key, (string)kv.Value);
                    }
                    w.WriteEndObject();
                }
                File.WriteAllBytes(FilePath, ms.ToArray());
            }
        }
        internal static void Reload() { s_Values = null; }
    }
}
