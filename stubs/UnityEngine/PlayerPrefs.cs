// Stand-in for UnityEngine.PlayerPrefs: a JSON file under the local application-data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Store
        {
            /// <summary>
            /// Strings and ints are kept apart, so one key can hold both; in Unity a key holds one
            /// value.
            /// </summary>
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
        }

        private static readonly object Gate = new object();
        private static Store store;
        private static string storePath;

        public static string GetString(string key)
        {
            lock (Gate)
            {
                string value;
                return Load().Strings.TryGetValue(key, out value) ? value : "";
            }
        }

        public static void SetString(string key, string value)
        {
            lock (Gate)
            {
                Load().Strings[key] = value;
                Save();
            }
        }

        public static int GetInt(string key)
        {
            lock (Gate)
            {
                int value;
                return Load().Ints.TryGetValue(key, out value) ? value : 0;
            }
        }

        public static void SetInt(string key, int value)
        {
            lock (Gate)
            {
                Load().Ints[key] = value;
                Save();
            }
        }

        // The stand-in's own call: drops the values held in memory, so that the next call reads
        // the file again, from the folder the environment names then (for tests).
        public static void Unload()
        {
            lock (Gate)
            {
                store = null;
                storePath = null;
            }
        }

        private static string FilePath()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            return Path.Combine(folder, "Viewer", "PlayerPrefs.json");
        }

        private static Store Load()
        {
            if (store == null)
            {
                storePath = FilePath();
                store = File.Exists(storePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(storePath)) : new Store();
            }
            return store;
        }

        /// <summary>
        /// Runs after every Set, writing each change to disk at once; Unity holds changes in memory
        /// until PlayerPrefs.Save or quit.
        /// </summary>
        private static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(storePath));
            File.WriteAllText(storePath, JsonSerializer.Serialize(store));
        }
    }
}
