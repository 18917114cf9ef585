// Stand-in for UnityEngine (the Unity engine's scripting API): the platform services. Application
// paths (settable by the host), PlayerPrefs kept in a JSON file, JsonUtility on Newtonsoft.Json, and
// SystemInfo's device id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Application
    {
        private static string persistent = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");

        public static string dataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Assets");

        public static string streamingAssetsPath => dataPath + "/StreamingAssets";

        // Made on first use, as the device would have it.
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(persistent);
                return persistent;
            }
            set { persistent = value; }
        }

        public static string version { get; set; } = "1.0";
    }

    // Strings kept in PlayerPrefs.json under persistentDataPath: read when that path changes,
    // written by Save and when the process exits.
    public static class PlayerPrefs
    {
        private static readonly object gate = new object();
        private static Dictionary<string, string> values;
        private static string loadedFile;
        private static bool dirty;

        static PlayerPrefs()
        {
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Save();
        }

        private static Dictionary<string, string> Values()
        {
            string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
            if (file != loadedFile)
            {
                Write();
                loadedFile = file;
                values = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) : null;
                values = values ?? new Dictionary<string, string>();
            }
            return values;
        }

        private static void Write()
        {
            if (dirty && loadedFile != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(loadedFile));
                File.WriteAllText(loadedFile, JsonConvert.SerializeObject(values, Formatting.Indented));
                dirty = false;
            }
        }

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue)
        {
            lock (gate)
            {
                string value;
                return Values().TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetString(string key, string value)
        {
            lock (gate)
            {
                Values()[key] = value;
                dirty = true;
            }
        }

        public static void Save()
        {
            lock (gate)
            {
                Write();
            }
        }
    }

    // As Unity's: public fields and [SerializeField] ones, no properties.
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldResolver() };

        public static string ToJson(object obj) => obj == null ? "" : JsonConvert.SerializeObject(obj, settings);

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);

        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, settings);

        private sealed class FieldResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                List<JsonProperty> list = new List<JsonProperty>();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(flags))
                    {
                        if (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false))
                        {
                            JsonProperty property = CreateProperty(f, memberSerialization);
                            property.Readable = true;
                            property.Writable = true;
                            list.Add(property);
                        }
                    }
                }
                return list;
            }
        }
    }

    public static class SystemInfo
    {
        private static string deviceId;

        // Stable per machine: a hash of /etc/machine-id, or of an id kept under persistentDataPath.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (deviceId == null)
                {
                    string seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : "";
                    if (seed.Length == 0)
                    {
                        string file = Path.Combine(Application.persistentDataPath, "device-id");
                        if (!File.Exists(file))
                        {
                            File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                        }
                        seed = File.ReadAllText(file).Trim();
                    }
                    deviceId = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(seed))).ToLowerInvariant();
                }
                return deviceId;
            }
        }
    }
}
