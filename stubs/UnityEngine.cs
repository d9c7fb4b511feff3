// Stand-in for the Unity engine (UnityEngine), which cannot run here: the members the game calls,
// with a real object hierarchy, Unity's message order (Awake, OnEnable, Start, Update, OnDisable),
// coroutines, animation events and end-of-frame destroys. PlayerLoop is the frame the console start
// runs. There is no renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Copies the object with its children and its components' field values; references inside
        /// the copied hierarchy point at the copies. The copy wakes when it is active.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Clone(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (!(pair.Key is Component) || pair.Key is Transform)
                    continue;
                for (Type type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    // Copies every instance field, private and unserialized ones too, whereas
                    // Unity copies only serialized fields.
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(pair.Key);
                        field.SetValue(pair.Value, value is Object o && map.ContainsKey(o) ? map[o] : value);
                    }
                }
            }
            if (copy.activeSelf)
                PlayerLoop.SetLive(copy, true);
            return (T)map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            // The copy keeps the source's name; in Unity it gets "(Clone)" appended.
            GameObject copy = new GameObject(source.name);
            copy._activeSelf = source._activeSelf;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source._components.Skip(1))
            {
                Component made = (Component)Activator.CreateInstance(component.GetType(), true);
                made.gameObject = copy;
                copy._components.Add(made);
                map[component] = made;
            }
            foreach (Transform child in source.transform._children)
                Clone(child.gameObject, map).transform.SetParent(copy.transform);
            return copy;
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Unlike Unity, the object is only deactivated and unparented at the end of the frame;
            // afterwards it never compares equal to null and can still be used.
            PlayerLoop._destroyed.Add(obj as GameObject ?? (obj as Component).gameObject);
        }
    }

    public class GameObject : Object
    {
        internal bool _activeSelf = true;
        internal List<Component> _components = new List<Component>();
        public readonly Transform transform = new Transform();

        public GameObject(string name)
        {
            this.name = name;
            transform.gameObject = this;
            _components.Add(transform);
        }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            bool wasLive = activeInHierarchy;
            _activeSelf = value;
            if (wasLive != activeInHierarchy)
                PlayerLoop.SetLive(this, !wasLive);
        }

        public T GetComponent<T>()
        {
            return _components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            _components.Add(component);
            if (activeInHierarchy && component is MonoBehaviour script)
                PlayerLoop.Wake(script);
            return component;
        }

        /// <summary>
        /// Calls the named method, private ones too, on every script of this object.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A message that no script has is ignored here; with Unity's default option, a message
            // with no receiver logs an error.
            foreach (MonoBehaviour script in _components.OfType<MonoBehaviour>().ToList())
                script.Call(methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: setting it sends neither OnEnable nor OnDisable, which Unity sends when
        /// the value changes.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(string methodName)
        {
            PlayerLoop.Routine routine = new PlayerLoop.Routine { owner = this, name = methodName };
            routine.body = (IEnumerator)GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
            PlayerLoop._routines.Add(routine);
            PlayerLoop.Step(routine);
        }

        public void StopCoroutine(string methodName)
        {
            PlayerLoop._routines.RemoveAll(r => r.owner == this && r.name == methodName);
        }

        /// <summary>
        /// Sends a message to this script; as in Unity, an exception inside it is logged.
        /// </summary>
        internal void Call(string methodName, object value = null)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null)
                return;
            try
            {
                method.Invoke(this, method.GetParameters().Length == 1 ? new[] { value } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }

    public class Transform : Component
    {
        Transform _parent;
        internal List<Transform> _children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return _parent; } }

        public int childCount { get { return _children.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= _children.Count)
                throw new UnityException("Transform child out of bounds");
            return _children[index];
        }

        /// <summary>
        /// Unlike Unity's default, this keeps the local position rather than the world position,
        /// and moving under a parent with a different active state sends no OnEnable or OnDisable.
        /// </summary>
        public void SetParent(Transform parent)
        {
            if (parent == _parent)
                return;
            if (_parent != null)
                _parent._children.Remove(this);
            _parent = parent;
            if (parent != null)
                parent._children.Add(this);
        }

        /// <summary>
        /// Finds a descendant by a path of names separated by '/', inactive ones too.
        /// </summary>
        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string name in path.Split('/'))
            {
                found = found._children.FirstOrDefault(c => c.gameObject.name == name);
                if (found == null)
                    return null;
            }
            return found;
        }
    }

    public class Camera : Behaviour { }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public string text;
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class Animator : Behaviour
    {
        // In Unity a clip carries its events; here the start names the message a state sends when
        // its clip ends.
        readonly Dictionary<string, KeyValuePair<float, string>> _clipEnd = new Dictionary<string, KeyValuePair<float, string>>();
        string _state;
        float _normalizedTime;
        bool _ended;

        public Animator()
        {
            PlayerLoop._animators.Add(this);
        }

        public void SetClipEndEvent(string stateName, float length, string methodName)
        {
            _clipEnd[stateName] = new KeyValuePair<float, string>(length, methodName);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            _state = stateName;
            _normalizedTime = normalizedTime;
            _ended = false;
        }

        internal bool Playing
        {
            get { return !_ended && _state != null && _clipEnd.ContainsKey(_state) && enabled && gameObject.activeInHierarchy; }
        }

        internal void Advance(float deltaTime)
        {
            if (!Playing)
                return;
            _normalizedTime += deltaTime / _clipEnd[_state].Key;
            if (_normalizedTime < 1f)
                return;
            _ended = true;
            gameObject.SendMessage(_clipEnd[_state].Value);
        }
    }

    /// <summary>
    /// The engine's frame, run by the start: Start, Update, coroutines, animation events, then the
    /// destroys of the frame.
    /// </summary>
    public static class PlayerLoop
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public string name;
            public IEnumerator body;
            public float resumeAt;
        }

        internal static readonly List<Routine> _routines = new List<Routine>();
        internal static readonly List<Animator> _animators = new List<Animator>();
        internal static readonly List<GameObject> _destroyed = new List<GameObject>();
        static readonly List<MonoBehaviour> _live = new List<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> _awoken = new HashSet<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> _started = new HashSet<MonoBehaviour>();

        /// <summary>
        /// True while a coroutine, an animation event or a destroy is still to come.
        /// </summary>
        public static bool Pending
        {
            get { return _routines.Count > 0 || _destroyed.Count > 0 || _animators.Any(a => a.Playing); }
        }

        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (MonoBehaviour script in _live.ToList())
                if (Runs(script) && _started.Add(script))
                    script.Call("Start");
            foreach (MonoBehaviour script in _live.ToList())
                if (Runs(script))
                    script.Call("Update");
            foreach (Routine routine in _routines.ToList())
                if (_routines.Contains(routine) && Time.time >= routine.resumeAt)
                    Step(routine);
            foreach (Animator animator in _animators.ToList())
                animator.Advance(deltaTime);
            foreach (GameObject destroyed in _destroyed.ToList())
            {
                destroyed.SetActive(false);
                destroyed.transform.SetParent(null);
            }
            _destroyed.Clear();
            Input._down.Clear();
        }

        static bool Runs(MonoBehaviour script)
        {
            return script.enabled && script.gameObject.activeInHierarchy;
        }

        internal static void Step(Routine routine)
        {
            bool more = false;
            try
            {
                more = routine.body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            if (!more)
                _routines.Remove(routine);
            else
                routine.resumeAt = Time.time + (routine.body.Current is WaitForSeconds wait ? wait._seconds : 0f);
        }

        internal static void Wake(MonoBehaviour script)
        {
            if (_awoken.Add(script))
            {
                _live.Add(script);
                script.Call("Awake");
            }
            if (script.enabled)
                script.Call("OnEnable");
        }

        /// <summary>
        /// Wakes and enables, or disables, the scripts of an object and of its active children.
        /// </summary>
        internal static void SetLive(GameObject obj, bool live)
        {
            foreach (MonoBehaviour script in obj._components.OfType<MonoBehaviour>().ToList())
            {
                if (live)
                    Wake(script);
                else if (script.enabled && _awoken.Contains(script))
                {
                    _routines.RemoveAll(r => r.owner == script);
                    script.Call("OnDisable");
                }
            }
            foreach (Transform child in obj.transform._children.ToList())
                if (child.gameObject._activeSelf)
                    SetLive(child.gameObject, live);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        X = 120
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return _down.Contains(key);
        }

        /// <summary>
        /// The start's key press, seen by GetKeyDown until the end of the next frame.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            _down.Add(key);
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Loads "folder/name" from the Resources folder shipped beside the game, whatever the
        /// file's extension; null when there is no such file.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null)
                return null;
            // Any type but TextAsset yields an empty Sprite that carries only the name; Unity
            // loads the asset itself and gives null when its type does not match.
            Object asset = typeof(T) == typeof(TextAsset) ? new TextAsset { text = File.ReadAllText(file) } : (Object)new Sprite();
            asset.name = Path.GetFileName(path);
            return (T)asset;
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Sets each field of the object that the JSON object names.
        /// </summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
            // Sets private fields too when the JSON names them, whereas Unity's JsonUtility fills
            // only public or [SerializeField] fields.
            foreach (JsonProperty property in JsonDocument.Parse(json).RootElement.EnumerateObject())
            {
                FieldInfo field = objectToOverwrite.GetType().GetField(property.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null)
                    field.SetValue(objectToOverwrite, property.Value.Deserialize(field.FieldType, options));
            }
        }
    }

    /// <summary>
    /// Kept in one file in a folder that the setting TEBAK_ICON_SAVE_DIR names (by default the
    /// user's local application data), read and written at each call.
    /// </summary>
    public static class PlayerPrefs
    {
        public static string folder = Environment.GetEnvironmentVariable("TEBAK_ICON_SAVE_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TebakIcon");

        static string FilePath { get { return Path.Combine(folder, "PlayerPrefs.json"); } }

        static Dictionary<string, int> Read()
        {
            return File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath)) : new Dictionary<string, int>();
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Read().TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> prefs = Read();
            prefs[key] = value;
            Directory.CreateDirectory(folder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("ERROR " + message);
        }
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

        public static Color white { get { return new Color(1f, 1f, 1f); } }
        public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f); } }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }

        public static Vector3 operator *(Vector3 v, float d)
        {
            return new Vector3(v.x * d, v.y * d, v.z * d);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    /// <summary>
    /// There is no end-of-frame or physics step: like any yield other than WaitForSeconds, these
    /// resume at a later coroutine pass of RunFrame, not at the point where Unity resumes them.
    /// </summary>
    public class WaitForEndOfFrame { }

    public class WaitForFixedUpdate { }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeFieldAttribute : Attribute { }
}
