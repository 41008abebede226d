// A stand-in for Unity's Resources, TextAsset, JsonUtility, PlayerPrefs, Random, LayerMask, Debug,
// Application, Handheld and the inspector attributes. Resources reads the files copied next to the
// program; PlayerPrefs keeps its values in a JSON file whose path is a setting.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text;
        public override string ToString() => text;
    }

    public static class Resources
    {
        private static readonly string _root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string pPath) where T : Object => LoadAll<T>(Path.GetDirectoryName(pPath)).FirstOrDefault(o => o.name == Path.GetFileName(pPath));

        public static T[] LoadAll<T>(string pPath) where T : Object
        {
            string lFolder = Path.Combine(_root, pPath);
            if (!Directory.Exists(lFolder))
            {
                return new T[0];
            }
            return Directory.GetFiles(lFolder).OrderBy(f => f).Select(f =>
            {
                // Any type but TextAsset is made as an AudioClip, so asking for a Sprite, say,
                // fails at the cast where Unity would load it.
                Object lAsset = typeof(T) == typeof(TextAsset) ? new TextAsset { text = File.ReadAllText(f) } : new AudioClip();
                lAsset.name = Path.GetFileNameWithoutExtension(f);
                return (T)lAsset;
            }).ToArray();
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json fills only public members, matched case-sensitively, so private
        /// [SerializeField] fields, which Unity's JsonUtility fills, keep their defaults.
        /// </summary>
        public static T FromJson<T>(string pJson) => JsonSerializer.Deserialize<T>(pJson, new JsonSerializerOptions { IncludeFields = true });
    }

    public static class PlayerPrefs
    {
        private static string _path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        private static Dictionary<string, string> _values;

        public static string path
        {
            get => _path;
            set
            {
                _path = value;
                _values = null;
            }
        }

        private static Dictionary<string, string> values => _values ??= File.Exists(_path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_path)) : new Dictionary<string, string>();

        public static bool HasKey(string pKey) => values.ContainsKey(pKey);
        public static string GetString(string pKey) => values.TryGetValue(pKey, out string lValue) ? lValue : "";
        public static int GetInt(string pKey) => int.TryParse(GetString(pKey), out int lValue) ? lValue : 0;
        public static float GetFloat(string pKey) => float.TryParse(GetString(pKey), NumberStyles.Float, CultureInfo.InvariantCulture, out float lValue) ? lValue : 0f;
        public static void SetString(string pKey, string pValue) => Save(() => values[pKey] = pValue);
        public static void SetInt(string pKey, int pValue) => SetString(pKey, pValue.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string pKey, float pValue) => SetString(pKey, pValue.ToString("R", CultureInfo.InvariantCulture));
        public static void DeleteKey(string pKey) => Save(() => values.Remove(pKey));
        public static void DeleteAll() => Save(values.Clear);

        private static void Save(Action pChange)
        {
            pChange();
            File.WriteAllText(_path, JsonSerializer.Serialize(values));
        }
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();
        public static int Range(int pMin, int pMax) => _random.Next(pMin, pMax);
        /// <summary>
        /// The maximum is never returned, as NextDouble stays below 1; Unity's float Range can
        /// return it.
        /// </summary>
        public static float Range(float pMin, float pMax) => pMin + (float)_random.NextDouble() * (pMax - pMin);
    }

    public static class LayerMask
    {
        public static int NameToLayer(string pName) => Host.layers.IndexOf(pName);
    }

    public static class Debug
    {
        public static void LogError(object pMessage) => Console.WriteLine("Error: " + pMessage);
    }

    public static class Application
    {
        /// <summary>
        /// Only sets a flag for the host to read; Unity quits the player.
        /// </summary>
        public static void Quit() => Host.quit = true;
    }

    public static class Handheld
    {
        public static int vibrations;

        public static void Vibrate()
        {
            vibrations++;
            Console.WriteLine("(the device vibrates)");
        }
    }

    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string pHeader) { }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string pTooltip) { }
    }
}
