// Unity engine stand-in: Resources.Load reads the game's data under Application.dataPath/Resources:
// prefabs as PATH.json (see Serialization.cs), text assets as PATH.txt/.json/.csv/.bytes. Art that is not there
// (sprites, clips, textures, materials, icon prefabs holding an Image) loads as a blank placeholder named after its path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset(string text)
        {
            _bytes = Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(_bytes); }
        }

        public byte[] bytes
        {
            get { return _bytes; }
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> Placeholders = new Dictionary<string, Object>();
        private static readonly string[] TextExtensions = { ".txt", ".json", ".csv", ".bytes", ".xml" };

        internal static void Reset()
        {
            Placeholders.Clear();
            Serialization.Reset();
        }

        private static string FullPath(string path)
        {
            return Path.Combine(Application.dataPath, "Resources", path);
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        internal static Object Load(string path, Type type)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var file = FullPath(path) + ".json";
                // A missing prefab file gives null, as Unity's Resources.Load does, except when a
                // graphic such as an Image is asked for: then a blank object carrying that graphic
                // comes back, where Unity would give null.
                if (!File.Exists(file)) return typeof(UI.Graphic).IsAssignableFrom(type) ? ArtPlaceholder(path, type) : null;
                var asset = Serialization.ReadFile(file)[0];
                return type == typeof(GameObject) ? (Object)asset : asset.GetComponent(type);
            }
            if (type == typeof(TextAsset))
            {
                var file = TextExtensions.Select(e => FullPath(path) + e).FirstOrDefault(File.Exists);
                return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            // Any other type (sprite, clip, texture, material) is never read from disk: the first
            // load builds an empty instance named after the path and caches it under type and
            // path, so later loads return that same object, while Unity loads the real asset or
            // gives null when there is none.
            Object placeholder;
            var key = type.FullName + ":" + path;
            if (!Placeholders.TryGetValue(key, out placeholder))
            {
                placeholder = (Object)Activator.CreateInstance(type, true);
                placeholder.name = path;
                Placeholders[key] = placeholder;
            }
            return placeholder;
        }

        /// <summary>A missing icon prefab (an Image or other graphic): a blank object holding that graphic.</summary>
        private static Object ArtPlaceholder(string path, Type type)
        {
            Object placeholder;
            var key = type.FullName + ":" + path;
            if (!Placeholders.TryGetValue(key, out placeholder))
            {
                var go = new GameObject(path, true, true);
                placeholder = go.AddComponent(type);
                Placeholders[key] = placeholder;
            }
            return placeholder;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded and the operation is already done on return, where Unity frees
            // unused assets over the following frames.
            var op = new AsyncOperation();
            op.Finish();
            return op;
        }
    }
}
