// Stand-in for Unity's UnityEngine.PlayerPrefs (engine): the key/value store, kept in memory.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static void SetString(string key, string value) => values[key] = value ?? "";
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void DeleteAll() => values.Clear();
    }
}
