// Stand-in for Unity's asset loading: Resources.Load reads the game's data files (TextAsset,
// ScriptableObject assets as JSON) from Application.resourcesPath; other assets (prefabs) are the
// ones the host registered, or blank placeholders.
using System;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; }
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
        public TextAsset(string text) { this.text = text; }
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly string[] Extensions = { ".json", ".txt", ".bytes", "" };

        static string FindFile(string path)
        {
            foreach (string ext in Extensions)
            {
                string file = Path.Combine(Application.resourcesPath, path + ext);
                if (File.Exists(file)) return file;
            }
            return null;
        }

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            string file = FindFile(path);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (file == null) return null;
                var asset = (ScriptableObject)ScriptableObject.CreateInstance(type);
                JsonConvert.PopulateObject(File.ReadAllText(file), asset);
                asset.name = Path.GetFileName(path);
                return asset;
            }
            if (file != null && (type == typeof(TextAsset) || type == typeof(Object)))
            {
                return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            if (type == typeof(TextAsset)) return null;
            return Engine.LoadAsset(path, type);
        }

        /// <summary>
        /// Empty here and returns nothing; in Unity it returns an AsyncOperation and frees the
        /// assets nothing references.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }
}
