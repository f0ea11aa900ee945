// Stand-in for the UnityEngine engine: plain objects and components with no renderer, holding
// only what the plug-in, the example and the tests call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        internal readonly List<GameObject> children = new List<GameObject>();

        public GameObject(string name = "New Game Object") => this.name = name;

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            // The engine calls Awake, private or not, as soon as the component is added.
            type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();

        // Every object here is active, so includeInactive changes nothing.
        public T[] GetComponentsInChildren<T>(bool includeInactive) => InChildren<T>().ToArray();

        IEnumerable<T> InChildren<T>() => components.OfType<T>().Concat(children.SelectMany(child => child.InChildren<T>()));
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public override string name { get => gameObject.name; set => gameObject.name = value; }
    }

    public class MonoBehaviour : Component { }

    public class ScriptableObject : Object { }

    public class Renderer : Component { }

    public class Material : Object { }

    public class Mesh : Object { }

    public class Sprite : Object
    {
        public Texture2D texture;
    }

    public class Texture2D : Object
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }

        // As in the engine, y counts up from the bottom row.
        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        public Color GetPixel(int x, int y) => pixels[y * width + x];
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black => new Color(0f, 0f, 0f);
        public static Color white => new Color(1f, 1f, 1f);

        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    /// <summary>An asset bundle: here a text file that lists one asset path per line. It keeps the
    /// stream it is loaded from and reads its list from it on each load, as the engine reads a
    /// bundle while it is in use.</summary>
    public class AssetBundle : Object
    {
        Stream stream;
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromStream(Stream stream) => new AssetBundle { stream = stream };

        /// <summary>A blank asset named after its file, made once; null when the bundle does not list the path.</summary>
        public T LoadAsset<T>(string path) where T : Object
        {
            if (!assets.TryGetValue(path, out var asset))
            {
                stream.Position = 0;
                if (!new StreamReader(stream).ReadToEnd().Split('\n').Any(line => line.Trim() == path)) return null;
                assets[path] = asset = (Object)Activator.CreateInstance(typeof(T));
                asset.name = Path.GetFileNameWithoutExtension(path);
            }
            return asset as T;
        }
    }

    public static class Resources
    {
        // The game's own Resources folders are not here: a load goes to the providers that
        // R2API's ResourcesAPI routes "@Prefix:" paths to.
        public static T Load<T>(string path) where T : Object => R2API.ResourcesAPI.Load<T>(path);
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { On = 1 }
}

namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour { }
}
