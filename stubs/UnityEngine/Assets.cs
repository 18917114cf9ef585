// Stand-in for UnityEngine (the Unity engine's scripting API): assets and their loading. Resources
// reads plain files under Application.dataPath + "/Resources/"; textures decode through
// StbImageSharp; a prefab is a JSON file of the stand-in's own format (see Resources.LoadPrefab).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using StbImageSharp;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] extensions = { ".prefab", ".json", ".txt", ".bytes", ".png", ".jpg", ".jpeg", ".ttf", ".otf" };
        private static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        // The first file of path + a known extension whose asset is of the asked type; else null.
        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (string extension in extensions)
            {
                string file = Path.Combine(Application.dataPath, "Resources", path) + extension;
                bool image = extension == ".png" || extension == ".jpg" || extension == ".jpeg";
                Type type = extension == ".prefab" ? typeof(GameObject) : extension == ".ttf" || extension == ".otf" ? typeof(Font)
                    : !image ? typeof(TextAsset) : systemTypeInstance == typeof(Sprite) ? typeof(Sprite) : typeof(Texture2D);
                if (!File.Exists(file) || !systemTypeInstance.IsAssignableFrom(type))
                {
                    continue;
                }
                string name = Path.GetFileNameWithoutExtension(file);
                if (type == typeof(GameObject))
                {
                    return LoadPrefab(JObject.Parse(File.ReadAllText(file)), name, null);
                }
                if (!image)
                {
                    return type == typeof(Font) ? new Font { name = name } : new TextAsset(File.ReadAllBytes(file)) { name = name };
                }
                Texture2D texture = new Texture2D(1, 1) { name = name };
                if (!texture.LoadImage(File.ReadAllBytes(file)))
                {
                    return null;
                }
                Object asset = type == typeof(Texture2D) ? texture : Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
                asset.name = name;
                return asset;
            }
            return null;
        }

        // Prefab format: {"name": "...", "components": ["type name (full or short)", ...], "children": [...]},
        // children in the same format. The result is a template outside the scene; Instantiate puts a copy
        // in the scene.
        private static GameObject LoadPrefab(JObject json, string defaultName, Transform parent)
        {
            GameObject go = new GameObject((string)json["name"] ?? defaultName, false);
            go.transform.SetParent(parent);
            foreach (JToken entry in (json["components"] as JArray) ?? new JArray())
            {
                string typeName = (string)entry;
                Type type;
                if (!componentTypes.TryGetValue(typeName, out type))
                {
                    type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types)
                        .FirstOrDefault(t => typeof(Component).IsAssignableFrom(t) && (t.FullName == typeName || t.Name == typeName));
                    componentTypes[typeName] = type;
                }
                if (type == null)
                {
                    Debug.LogWarning("Prefab " + defaultName + ": the component type " + typeName + " is missing.");
                    continue;
                }
                if (go.GetComponent(type) == null)
                {
                    go.AddComponent(type);
                }
            }
            foreach (JToken child in (json["children"] as JArray) ?? new JArray())
            {
                LoadPrefab((JObject)child, "GameObject", go.transform);
            }
            return go;
        }

        private static IEnumerable<Type> Types(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] data;

        internal TextAsset(byte[] data)
        {
            this.data = data;
        }

        public byte[] bytes => data;

        public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
    }

    // Only the name: the stand-in draws no text.
    public class Font : Object
    {
    }

    // RGBA pixels stored bottom row first, as Unity's GetPixels32 gives them.
    public class Texture2D : Object
    {
        private Color32[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[Math.Max(0, width) * Math.Max(0, height)];
        }

        public int width { get; private set; }
        public int height { get; private set; }

        // Decodes PNG or JPG data and takes its size; false when the data is not an image.
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (image == null)
            {
                return false;
            }
            width = image.Width;
            height = image.Height;
            pixels = new Color32[width * height];
            byte[] d = image.Data;
            for (int y = 0; y < height; y++)
            {
                int row = (height - 1 - y) * width * 4;
                for (int x = 0; x < width; x++)
                {
                    int i = row + x * 4;
                    pixels[y * width + x] = new Color32(d[i], d[i + 1], d[i + 2], d[i + 3]);
                }
            }
            return true;
        }

        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        // Nothing is drawn, so the pivot is not kept.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    // Holds what would be drawn; nothing is drawn.
    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}

namespace UnityEngine.UI
{
    // Holds the text and font that would be drawn; nothing is drawn.
    public class Text : Behaviour
    {
        public string text = "";
        public Font font;
    }
}
