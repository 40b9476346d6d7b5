// Stand-in for the Unity engine (UnityEngine): only the members that src/ calls, behaving as
// Unity's documentation describes them. The frames themselves are run by Player.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }

    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        static bool Alive(Object o) => o is not null && !o.destroyed;
        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || !Alive(a) && !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u && this == u;
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original, Transform parent = null) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Clone(source, map);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent);
            foreach (var pair in map.Where(p => p.Key is Component))
                for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Object).Assembly))
                            f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
            if (copy.activeInHierarchy) Player.Activate(copy);
            return (T)map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { activeSelf = source.activeSelf };
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Skip(1))
                map[c] = copy.AddComponent(c.GetType(), false);
            foreach (Transform child in source.transform.children)
                Clone(child.gameObject, map).transform.SetParent(copy.transform);
            return copy;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (value is UnityEventBase e) return e.Clone(x => (Object)Remap(x, map));
            if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            return value;
        }

        public static void Destroy(Object obj)
        {
            // A GameObject is destroyed at once: it leaves the hierarchy and compares equal to
            // null straight away, whereas Unity delays destruction until after the current frame's
            // updates. Any other object is only marked destroyed, so a destroyed component gets no
            // OnDisable or OnDestroy and stays in its object's component list.
            if (obj is GameObject gameObject) gameObject.DestroyNow();
            else obj.destroyed = true;
        }

        public static void Destroy(Object obj, float t) => Player.Schedule(t, null, () => Destroy(obj));

        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object =>
            GameObject.all.Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.components).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; internal set; } = true;
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            // Every object starts with a RectTransform, whereas Unity's new GameObject gets a
            // plain Transform.
            AddComponent(typeof(RectTransform), false);
            all.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T), true);

        internal Component AddComponent(Type type, bool awake)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (awake && activeInHierarchy && !Player.loading) Player.Awake(c);
            return c;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (Player.loading || was == activeInHierarchy) return;
            if (value) Player.Activate(this); else Player.Deactivate(this);
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            if (activeInHierarchy) Player.Deactivate(this);
            foreach (GameObject g in transform.Subtree())
            {
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().Where(b => b.awoken)) Player.Send(b, "OnDestroy");
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
                all.Remove(g);
            }
            transform.SetParent(null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        public Transform parent => _parent;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent)
        {
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
        }

        public void SetSiblingIndex(int index)
        {
            // This throws for a root object, whose _parent is null, whereas Unity can also reorder
            // root objects within their scene.
            _parent.children.Remove(this);
            _parent.children.Insert(index, this);
        }

        internal IEnumerable<GameObject> Subtree() => new[] { gameObject }.Concat(children.ToList().SelectMany(c => c.Subtree()));
    }

    public class RectTransform : Transform
    {
        Vector2 _sizeDelta;
        /// <summary>
        /// rect is simply sizeDelta placed at the origin. In Unity the rect equals sizeDelta only
        /// when the anchors meet at one point, and its position depends on the pivot.
        /// </summary>
        public Rect rect => new Rect(0, 0, _sizeDelta.x, _sizeDelta.y);

        /// <summary>Resizing sends OnRectTransformDimensionsChange to the object's scripts.</summary>
        public Vector2 sizeDelta
        {
            get => _sizeDelta;
            set
            {
                _sizeDelta = value;
                foreach (MonoBehaviour b in gameObject.components.OfType<MonoBehaviour>()) Player.Send(b, "OnRectTransformDimensionsChange");
            }
        }
    }

    public class MonoBehaviour : Component
    {
        [NonSerialized] internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Player.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() => Player.StopCoroutines(this);
        public void Invoke(string methodName, float time) => Player.Schedule(time, this, () => Player.Send(this, methodName));
    }

    public class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal bool done;
        internal float resumeAt;
        internal int frame;
        internal Coroutine waitFor;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true;
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) =>
            new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        /// <summary>
        /// This prints values like 1,0.5,0 with up to two decimals, and Player.Show compares
        /// against that form; Unity's Vector3.ToString prints the values in parentheses, separated
        /// by a comma and a space.
        /// </summary>
        public override string ToString() => $"{x:0.##},{y:0.##},{z:0.##}";
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        /// <summary>
        /// This prints hex such as #FF7F00 for (1, 0.5, 0) and adds an alpha byte only when alpha
        /// is below 1; Unity's Color.ToString prints RGBA followed by four numbers in parentheses.
        /// </summary>
        public override string ToString() =>
            $"#{(int)(r * 255):X2}{(int)(g * 255):X2}{(int)(b * 255):X2}" + (a < 1 ? $"{(int)(a * 255):X2}" : "");
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { None, Space }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Player.keysDown.Contains(key);
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1920x1080 here, whereas Unity reports the actual screen or
        /// window.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    /// <summary>The host (the player) sets the paths and the build's version before the scene loads.</summary>
    public static class Application
    {
        public static string dataPath = Path.Combine(AppContext.BaseDirectory, "Launcher_Data");
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Launcher");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string version = "1";
        public static readonly List<string> openedURLs = new List<string>();

        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Console.WriteLine("[open url] " + url);
        }

        public static void Quit()
        {
            Player.quit = true;
            Console.WriteLine("[quit]");
        }
    }

    /// <summary>Kept as JSON in persistentDataPath/PlayerPrefs.json, written on every change.</summary>
    public static class PlayerPrefs
    {
        static string _path;
        static Dictionary<string, string> _prefs;

        static Dictionary<string, string> Prefs
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (path != _path)
                {
                    _path = path;
                    _prefs = File.Exists(path) ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                }
                return _prefs;
            }
        }

        static void Set(string key, string value)
        {
            if (value == null) Prefs.Remove(key); else Prefs[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(_path, System.Text.Json.JsonSerializer.Serialize(_prefs));
        }

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        /// <summary>
        /// Here GetInt returns a value stored with SetString if it parses as a number, whereas
        /// Unity keeps the types apart and returns the default.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString());
        public static void SetString(string key, string value) => Set(key, value);
        public static void DeleteKey(string key) => Set(key, null);

        public static void DeleteAll()
        {
            Prefs.Clear();
            Set("", null);
        }
    }

    public enum TextureFormat { RGBA32 }

    public enum RenderTextureFormat { ARGB32 }

    public class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }
        public TextureFormat format { get; }
        internal byte[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            pixels = new byte[width * height * 4];
        }

        /// <summary>Decodes PNG or JPEG bytes and resizes the texture to the image; false when they are not an image.</summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                var image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                (width, height, pixels) = (image.Width, image.Height, image.Data);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Copies from RenderTexture.active.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                Array.Copy(rt.pixels, (((int)source.y + y) * rt.width + (int)source.x) * 4, pixels, ((destY + y) * width + destX) * 4, (int)source.width * 4);
        }

        public void Apply() { }
    }

    public class RenderTexture : Object
    {
        public static RenderTexture active;
        public int width, height;
        internal byte[] pixels;

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) =>
            new RenderTexture { width = width, height = height, pixels = new byte[width * height * 4] };

        public static void ReleaseTemporary(RenderTexture rt) => rt.pixels = null;
    }

    public static class Graphics
    {
        /// <summary>Scales the source into the target, nearest pixel.</summary>
        public static void Blit(Texture2D source, RenderTexture dest)
        {
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    Array.Copy(source.pixels, (y * source.height / dest.height * source.width + x * source.width / dest.width) * 4, dest.pixels, (y * dest.width + x) * 4, 4);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, name = $"{rect.width}x{rect.height}" };
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Unloads the current scene. The sign-in scene is not part of this launcher, so nothing is loaded in its place.</summary>
        public static void LoadScene(string sceneName)
        {
            Console.WriteLine("[scene] " + sceneName);
            // The roots are destroyed immediately, which sends OnDisable and OnDestroy, whereas
            // Unity's LoadScene completes only on the next frame.
            GameObject.all.Where(g => g.transform.parent == null).ToList().ForEach(g => g.DestroyNow());
        }
    }
}
