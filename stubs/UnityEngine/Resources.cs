// Stand-in for the Unity engine (UnityEngine): Resources loaded from the "Resources" folder next to the running assembly.
// Images become Sprite/Texture2D placeholders (named after the file), other files TextAssets.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg" };

        private static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            var full = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
            var directory = Path.GetDirectoryName(full);
            if (!Directory.Exists(directory)) return null;
            return Directory.GetFiles(directory, Path.GetFileName(full) + ".*")
                .Where(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full) && !f.EndsWith(".meta"))
                .Select(f => FromFile(f, systemTypeInstance))
                .FirstOrDefault(o => o != null);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var directory = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
            if (!Directory.Exists(directory)) return new T[0];
            return Directory.GetFiles(directory, "*", SearchOption.AllDirectories)
                .Where(f => !f.EndsWith(".meta"))
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => FromFile(f, typeof(T)))
                .OfType<T>()
                .ToArray();
        }

        private static Object FromFile(string file, Type type)
        {
            var name = Path.GetFileNameWithoutExtension(file);
            bool image = ImageExtensions.Contains(Path.GetExtension(file).ToLowerInvariant());
            if (image && (type == typeof(Object) || type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Texture)))
            {
                var texture = new Texture2D(2, 2) { name = name };
                texture.LoadImage(File.ReadAllBytes(file));
                if (type == typeof(Texture2D) || type == typeof(Texture)) return texture;
                var sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                sprite.name = name;
                return sprite;
            }
            if (!image && (type == typeof(Object) || type == typeof(TextAsset)))
            {
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            // Images come back only as Sprite or Texture2D and other files only as TextAsset, so
            // asking for any other type, such as AudioClip, gives null in this stub, where Unity
            // loads assets of that type.
            return null;
        }
    }
}
