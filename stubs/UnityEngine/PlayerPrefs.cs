// Stand-in for Unity's PlayerPrefs: a key/value store kept in one JSON file (path from the
// environment variable PLAYERPREFS, default <local application data>/zombiegame/playerprefs.json),
// loaded on first use and rewritten whole on every set or delete. Ints are stored as JSON numbers,
// strings as JSON strings; reading a key as the other type gives the default, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string path;

        static PlayerPrefs()
        {
            // A fresh start of the program: the next access reloads, possibly from another path.
            Engine.Resetting += () => values = null;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Store.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Store[key] = value;
            // Each set writes the whole file at once, unlike Unity, which keeps changes in memory
            // until PlayerPrefs.Save or quitting the application.
            Write();
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Store.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Store[key] = value ?? "";
            Write();
        }

        public static bool HasKey(string key)
        {
            return Store.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (Store.Remove(key))
            {
                Write();
            }
        }

        public static void DeleteAll()
        {
            Store.Clear();
            Write();
        }

        private static Dictionary<string, object> Store
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    path = Environment.GetEnvironmentVariable("PLAYERPREFS");
                    if (string.IsNullOrEmpty(path))
                    {
                        string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
                        path = Path.Combine(folder, "zombiegame", "playerprefs.json");
                    }
                    Load();
                }
                return values;
            }
        }

        private static void Load()
        {
            if (!File.Exists(path))
            {
                return;
            }
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllBytes(path)))
                {
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    {
                        if (p.Value.ValueKind == JsonValueKind.String)
                        {
                            values[p.Name] = p.Value.GetString();
                        }
                        else if (p.Value.ValueKind == JsonValueKind.Number && p.Value.TryGetInt32(out int i))
                        {
                            values[p.Name] = i;
                        }
                    }
                }
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException)
            {
                Debug.LogWarning("PlayerPrefs: unreadable " + path + ", starting empty: " + e.Message);
            }
        }

        private static void Write()
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(folder);
            using (FileStream file = File.Create(path))
            using (Utf8JsonWriter w = new Utf8JsonWriter(file, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                w.WriteStartObject();
                foreach (KeyValuePair<string, object> kv in values)
                {
                    if (kv.Value is int i)
                    {
                        w.WriteNumber(kv.Key, i);
                    }
                    else
                    {
                        w.WriteString(kv.Key, (string)kv.Value);
                    }
                }
                w.WriteEndObject();
            }
        }
    }
}
