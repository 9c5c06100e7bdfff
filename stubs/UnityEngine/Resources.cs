// Stand-in for the Unity engine (plain: state, frames, messages; nothing drawn).
// Resources: Resources/<path>.json, .txt or .csv beside the program is a TextAsset; otherwise a blank
// GameObject named after the path stands for the missing art.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object found;
            if (loaded.TryGetValue(path, out found) && found != null) return found;
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (var extension in new[] { ".json", ".txt", ".csv" })
            {
                if (found == null && File.Exists(file + extension)) found = new TextAsset(File.ReadAllText(file + extension));
            }
            if (found == null)
            {
                var art = new GameObject();
                art.asset = true;
                found = art;
            }
            found.name = Path.GetFileName(path);
            loaded[path] = found;
            return found;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }

    public class TextAsset : Object
    {
        private readonly string _text;

        public TextAsset(string text)
        {
            _text = text;
        }

        public string text
        {
            get { return _text; }
        }
    }
}
