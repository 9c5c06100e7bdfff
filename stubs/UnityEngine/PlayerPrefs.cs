// Stand-in for the Unity engine (plain: state, frames, messages; nothing drawn).
// PlayerPrefs: kept in memory, written to a file under Application.persistentDataPath on Save and on quit.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
        }

        private static Store _store;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
        }

        private static Store Data
        {
            get
            {
                if (_store == null)
                {
                    _store = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath))
                        : new Store();
                }
                return _store;
            }
        }

        // Forgets what is in memory; with reload the file is read again at the next call.
        internal static void Clear(bool reload)
        {
            _store = reload ? null : new Store();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Data.Ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Data.Strings.Remove(key);
            Data.Ints[key] = value;
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Data.Strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Data.Ints.Remove(key);
            Data.Strings[key] = value;
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data));
        }
    }
}
