// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject, the inspector attributes, Debug, Time, PlayerPrefs (kept in a file), Cursor and RenderSettings. Own code.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string object_name = "";
        internal bool destroyed;

        public virtual string name { get => object_name; set => object_name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool a_null = ReferenceEquals(a, null) || a.destroyed;
            bool b_null = ReferenceEquals(b, null) || b.destroyed;
            if (a_null || b_null) return a_null && b_null;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o == null);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original) where T : Object => Serializer.instantiate(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Serializer.instantiate(original, position, rotation);
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            Runner.destroy_later(obj, t);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A component or a child object here marks the root of its hierarchy as kept, while
            // Unity applies DontDestroyOnLoad only to a root object and otherwise warns and keeps
            // nothing.
            if (go != null) go.transform.root.gameObject.persistent = true;
        }
        public static Object[] FindObjectsOfType(System.Type type) =>
            Runner.live_objects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c)).Cast<Object>().ToArray();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active_self = true;
        internal bool persistent;
        internal bool prefab;
        internal bool network_kept;

        public Transform transform { get; internal set; }
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params System.Type[] components)
        {
            this.name = name;
            transform = (Transform)add(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Runner.register(this);
            foreach (System.Type type in components)
                if (type != typeof(RectTransform) && type != typeof(Transform)) AddComponent(type);
        }
        internal GameObject(bool bare) { }

        public GameObject gameObject => this;
        public bool activeSelf => active_self;
        public bool activeInHierarchy => active_self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Turning an object off calls nothing in this stub, while Unity runs OnDisable on the
            // object's enabled behaviours.
            if (active_self == value) return;
            active_self = value;
            if (value && activeInHierarchy) Runner.awake_hierarchy(this);
        }

        internal Component add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(System.Type type)
        {
            Component component = (Component)System.Activator.CreateInstance(type, true);
            Serializer.fill_defaults(component);
            add(component);
            Runner.added(component);
            return component;
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public Component GetComponent(System.Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transform.children)
            {
                T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default;
        }
        public bool CompareTag(string tag) => this.tag == tag;
        /// <summary>
        /// A tag that is defined nowhere gives an empty array in this stub, where Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Runner.live_objects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
                if (value == null) Runner.call(behaviour, methodName);
                else Runner.call(behaviour, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(System.Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);

        internal virtual void on_destroyed() { }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain property here, so setting enabled calls no OnEnable or OnDisable, as
        /// Unity's setter does.
        /// </summary>
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Runner.start_coroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Runner.stop_coroutines(this, routine, null);
        public void StopCoroutine(Coroutine routine) => Runner.stop_coroutines(this, null, routine);
        public void StopAllCoroutines() => Runner.stop_coroutines(this, null, null);
        public void Invoke(string methodName, float time) => Runner.invoke(this, methodName, time);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T asset = (T)System.Activator.CreateInstance(typeof(T), true);
            Serializer.fill_defaults(asset);
            asset.name = typeof(T).Name;
            return asset;
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : System.Attribute { public HeaderAttribute(string header) { } }
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : System.Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public class HideInInspector : System.Attribute { }
    public class SerializeField : System.Attribute { }
    public class CreateAssetMenuAttribute : System.Attribute
    {
        public string menuName, fileName;
        public int order;
    }

    public static class Debug
    {
        public static TextWriter output = System.Console.Out;
        public static void Log(object message) => output.WriteLine(message);
        public static void LogWarning(object message) => output.WriteLine("Warning: " + message);
        public static void LogError(object message) => output.WriteLine("Error: " + message);
        public static void LogException(System.Exception exception) => output.WriteLine("Exception: " + exception);
    }

    public static class Time
    {
        public static float deltaTime => Runner.delta_time;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    //kept on disk, as Unity keeps them: written when set, read at start
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void SetFloat(string key, float value) => set(key, value);
        public static void SetString(string key, string value) => set(key, value);
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void DeleteKey(string key)
        {
            values.Remove(key);
            kept_files.write("playerprefs.json", values);
        }

        static void set(string key, object value)
        {
            values[key] = value;
            kept_files.write("playerprefs.json", values);
        }

        internal static void load()
        {
            values = kept_files.read<Dictionary<string, object>>("playerprefs.json")
                .ToDictionary(kv => kv.Key, kv => kv.Value is string ? kv.Value : (object)System.Convert.ToSingle(kv.Value));
        }
    }

    //the folder where PlayerPrefs and the services keep their files: $POMERANIAN_DATA, or one under the user's home
    internal static class kept_files
    {
        static string path(string file)
        {
            string folder = System.Environment.GetEnvironmentVariable("POMERANIAN_DATA");
            if (string.IsNullOrEmpty(folder)) folder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), ".pomeranian_pack_simulator");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, file);
        }

        internal static T read<T>(string file) where T : new()
        {
            string at = path(file);
            return File.Exists(at) ? Newtonsoft.Json.JsonConvert.DeserializeObject<T>(File.ReadAllText(at)) : new T();
        }

        internal static void write(string file, object data) => File.WriteAllText(path(file), Newtonsoft.Json.JsonConvert.SerializeObject(data));
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        /// <summary>
        /// This is a plain field here, so setting it locks or confines no cursor, unlike Unity's
        /// property.
        /// </summary>
        public static CursorLockMode lockState;
    }

    public static class RenderSettings
    {
        public static Color fogColor = Color.gray;
    }
}
