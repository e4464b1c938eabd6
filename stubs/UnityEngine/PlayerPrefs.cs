// Stand-in for UnityEngine.PlayerPrefs (engine not available here): kept in <persistentDataPath>/playerprefs.json,
// a flat map from key to {"type": "int"|"string", "value": ...}. Loaded lazily, written on Save.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> _prefs;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (_prefs != null) return _prefs;
                _prefs = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath))
                    {
                        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                            {
                                JsonElement v = p.Value.GetProperty("value");
                                switch (p.Value.GetProperty("type").GetString())
                                {
                                    case "int": _prefs[p.Name] = v.GetInt32(); break;
                                    case "string": _prefs[p.Name] = v.GetString(); break;
                                }
                            }
                    }
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot read " + FilePath + ": " + e.Message); }
                return _prefs;
            }
        }

        /// <summary>
        /// A value stored under the other type gives the default, as in Unity, but only ints and
        /// strings exist here: there is no float type, HasKey or DeleteAll as Unity has.
        /// </summary>
        static T Get<T>(string key, T defaultValue) { object v; return Prefs.TryGetValue(key, out v) && v is T t ? t : defaultValue; }
        static void Set(string key, object value) { Prefs[key] = value; }

        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static int GetInt(string key) { return Get(key, 0); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static void DeleteKey(string key) { Prefs.Remove(key); }

        public static void Save()
        {
            string path = FilePath;  // persistentDataPath makes its directory
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    w.WriteStartObject();
                    foreach (KeyValuePair<string, object> kv in Prefs)
                    {
                        w.WriteStartObject(kv.Key);
                        if (kv.Value is int i) { w.WriteString("type", "int"); w.WriteNumber("value", i); }
                        else { w.WriteString("type", "string"); w.WriteString("value", (string)kv.Value); }
                        w.WriteEndObject();
                    }
                    w.WriteEndObject();
                }
                string tmp = path + ".tmp";
                File.WriteAllBytes(tmp, ms.ToArray());
                File.Move(tmp, path, true);
            }
        }

        // Drops the in-memory copy; the next access reads the file again (the engine host calls this on reset).
        public static void ResetCache() { _prefs = null; }
    }
}
