// Replacement for the QuickSave library (CI.QuickSave), which no registry serves: one JSON file per
// root in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace CI.QuickSave
{
    public class QuickSaveReader
    {
        private readonly JsonObject data;

        private QuickSaveReader(JsonObject data)
        {
            this.data = data;
        }

        public static QuickSaveReader Create(string root)
        {
            return new QuickSaveReader(Load(root));
        }

        public T Read<T>(string key)
        {
            if (!data.ContainsKey(key))
            {
                throw new KeyNotFoundException("No key " + key);
            }
            return data[key].Deserialize<T>();
        }

        public static bool TryLoad<T>(string root, string key, out T result)
        {
            bool found = Load(root).TryGetPropertyValue(key, out JsonNode node);
            result = found ? node.Deserialize<T>() : default(T);
            return found;
        }

        internal static string PathOf(string root)
        {
            return Path.Combine(Application.persistentDataPath, root + ".json");
        }

        internal static JsonObject Load(string root)
        {
            return File.Exists(PathOf(root)) ? JsonNode.Parse(File.ReadAllText(PathOf(root))).AsObject() : new JsonObject();
        }
    }

    public class QuickSaveWriter
    {
        private readonly string root;
        private readonly JsonObject data;

        private QuickSaveWriter(string root)
        {
            this.root = root;
            data = QuickSaveReader.Load(root);
        }

        // Keeps the root's other keys.
        public static QuickSaveWriter Create(string root)
        {
            return new QuickSaveWriter(root);
        }

        public QuickSaveWriter Write<T>(string key, T value)
        {
            data[key] = JsonSerializer.SerializeToNode(value);
            return this;
        }

        public void Commit()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(QuickSaveReader.PathOf(root), data.ToJsonString());
        }
    }
}
