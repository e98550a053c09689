// Stand-in for Unity's PlayerPrefs: the strings are kept in PlayerPrefs.json in the working folder.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string File = "PlayerPrefs.json";

        public static bool HasKey(string key) => Read().ContainsKey(key);

        public static string GetString(string key) => Read().GetValueOrDefault(key, string.Empty);

        public static void SetString(string key, string value)
        {
            Dictionary<string, string> prefs = Read();
            prefs[key] = value;
            // Written to the file on every set; Unity writes on Save or when the player quits.
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(prefs));
        }

        private static Dictionary<string, string> Read()
        {
            return System.IO.File.Exists(File)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File))
                : new Dictionary<string, string>();
        }
    }
}
