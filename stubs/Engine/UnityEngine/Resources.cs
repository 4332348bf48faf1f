// Stand-in for the Unity engine (UnityEngine): Resources reads text assets from the real files and gives blank placeholders for every other asset.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal TextAsset(byte[] bytes) { this.bytes = bytes; }
        public byte[] bytes { get; }
    }

    public static class Resources
    {
        static readonly string[] sTextExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv" };
        // Placeholders are loaded once per type and path, as the engine returns the same asset each time.
        static readonly Dictionary<(Type, string), Object> sPlaceholders = new();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            string name = Path.GetFileName(path);
            if (systemTypeInstance == typeof(TextAsset))
            {
                foreach (string extension in sTextExtensions)
                {
                    string file = Path.Combine(Player.ResourcesRoot, path + extension);
                    if (File.Exists(file))
                        return new TextAsset(File.ReadAllBytes(file)) { name = name };
                }
                return null;
            }
            if (!sPlaceholders.TryGetValue((systemTypeInstance, path), out Object asset) || asset == null)
            {
                asset = systemTypeInstance == typeof(GameObject) ? GameObject.CreateAsset(name) : (Object)Activator.CreateInstance(systemTypeInstance, true);
                asset.name = name;
                sPlaceholders[(systemTypeInstance, path)] = asset;
            }
            return asset;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var entry in sPlaceholders)
                if (ReferenceEquals(entry.Value, assetToUnload)) { sPlaceholders.Remove(entry.Key); break; }
        }
    }
}
