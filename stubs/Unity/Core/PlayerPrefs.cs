// Stand-in for the Unity engine: PlayerPrefs kept in the JSON file at Engine.PrefsPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using StandIn;

namespace UnityEngine
{
    /// <summary>Typed values by key, read from Engine.PrefsPath on first use and written back on every Set.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        private static Dictionary<string, object> Values => values ??= Load();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void SetInt(string key, int value) => Set(key, value);

        public static void SetFloat(string key, float value) => Set(key, value);

        public static void SetString(string key, string value) => Set(key, value ?? "");

        /// <summary>Drops the cache; the file is read again on next use.</summary>
        internal static void Forget() => values = null;

        private static void Set(string key, object value)
        {
            Values[key] = value;
            // Writes the file on every Set, unlike Unity, which writes preferences to disk only
            // when PlayerPrefs.Save is called or the application quits.
            Save();
        }

        /// <summary>Numbers written with a decimal point are floats, others ints.</summary>
        private static Dictionary<string, object> Load()
        {
            var result = new Dictionary<string, object>();
            if (Engine.PrefsPath == null || !File.Exists(Engine.PrefsPath))
            {
                return result;
            }
            using var document = JsonDocument.Parse(File.ReadAllText(Engine.PrefsPath));
            foreach (var p in document.RootElement.EnumerateObject())
            {
                var raw = p.Value.GetRawText();
                result[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()
                    : raw.IndexOfAny(new[] { '.', 'e', 'E' }) >= 0 ? (object)p.Value.GetSingle() : p.Value.GetInt32();
            }
            return result;
        }

        private static void Save()
        {
            if (Engine.PrefsPath == null)
            {
                return;
            }
            using var stream = File.Create(Engine.PrefsPath);
            using var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true });
            writer.WriteStartObject();
            foreach (var pair in values)
            {
                writer.WritePropertyName(pair.Key);
                switch (pair.Value)
                {
                    case int i:
                        writer.WriteNumberValue(i);
                        break;
                    case float f:
                        var text = f.ToString("R", CultureInfo.InvariantCulture);
                        writer.WriteRawValue(text.IndexOfAny(new[] { '.', 'E' }) >= 0 ? text : text + ".0");
                        break;
                    default:
                        writer.WriteStringValue((string)pair.Value);
                        break;
                }
            }
            writer.WriteEndObject();
        }
    }
}
