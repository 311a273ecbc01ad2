// Stand-in for the Unity engine (UnityEngine): objects with Unity's rules, the lifecycle
// (Awake, OnEnable, Start, Update, OnDisable), the frame loop, PlayerPrefs in a file, and sound
// that prints which clip plays. Unity itself is not on these machines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string ownName;
        public virtual string name { get => ownName; set => ownName = value; }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => (!a && !b) || ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && !this;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static void Destroy(Object o)
        {
            // Destruction happens at once here, while Unity delays it until after the current
            // Update loop.
            if (o is GameObject go) go.Destroy();
            else if (o is Component c && c) c.Destroy();
        }

        /// <summary>Copies the whole hierarchy; references inside it point at the copies.</summary>
        public static GameObject Instantiate(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var copy = original.Copy(map);
            copy.name = original.name + "(Clone)";
            foreach (var c in map.Values.OfType<Component>()) c.Remap(map);
            copy.SetActive(original.activeSelf);
            return copy;
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal readonly List<IDisposable> disposables = new List<IDisposable>();
        internal event Action Enabled, Disabled;
        internal event Action PointerDown, PointerUp;
        bool active = true, live;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            live = true;
            all.Add(this);
            // Every object gets a RectTransform here, while Unity's new GameObject gets a plain
            // Transform.
            Attach(transform = new RectTransform());
        }

        public Transform transform { get; private set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Propagate(!was);
        }

        /// <summary>Awake on first activation, then OnEnable; OnDisable on deactivation; down the hierarchy.</summary>
        internal void Propagate(bool on)
        {
            if (live == on) return;
            live = on;
            var trigger = on ? Enabled : Disabled;
            foreach (var mb in components.OfType<MonoBehaviour>().ToList()) mb.SetLive(on);
            trigger?.Invoke();
            foreach (var child in transform.children.ToList())
                if (child.gameObject.active && child.gameObject.live != on) child.gameObject.Propagate(on);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            if (c is MonoBehaviour) Serializer.Fill(c);
            Attach(c);
            if (live && c is MonoBehaviour mb) mb.SetLive(true);
            return c;
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        /// <summary>A press or release on this object, as the event system delivers it to an active one.</summary>
        public void OnPointerDown() { if (activeInHierarchy) PointerDown?.Invoke(); }
        public void OnPointerUp() { if (activeInHierarchy) PointerUp?.Invoke(); }

        internal GameObject Copy(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { active = false, live = false };
            map[this] = copy;
            copy.components.Clear();
            foreach (var c in components)
            {
                var cc = c.Clone();
                copy.Attach(cc);
                map[c] = cc;
            }
            copy.transform = (Transform)map[transform];
            foreach (var child in transform.children)
            {
                var cg = child.gameObject.Copy(map);
                cg.transform.SetParent(copy.transform);
                cg.active = child.gameObject.active;
            }
            return copy;
        }

        internal void Destroy()
        {
            if (destroyed) return;
            // No OnDestroy is sent here, unlike Unity, which calls it on each script of a
            // destroyed object.
            Propagate(false);
            active = false;
            foreach (var child in transform.children.ToList()) child.gameObject.Destroy();
            transform.SetParent(null);
            foreach (var c in components) c.destroyed = true;
            foreach (var d in disposables) d.Dispose();
            destroyed = true;
            all.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal virtual Component Clone()
        {
            // MemberwiseClone copies every field, private and unserialized ones included, and
            // reference fields stay shared unless Remap replaces them. Unity's Instantiate copies
            // only serialized fields.
            var c = (Component)MemberwiseClone();
            c.destroyed = false;
            return c;
        }

        /// <summary>Points fields at the copies of objects inside the copied hierarchy.</summary>
        internal void Remap(Dictionary<Object, Object> map)
        {
            if (this is Transform) return;
            for (var t = GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = f.GetValue(this);
                    if (value is Object o && map.TryGetValue(o, out var copy)) f.SetValue(this, copy);
                    else if (value is IList list && f.FieldType.IsGenericType && !f.IsInitOnly)
                    {
                        var fresh = (IList)Activator.CreateInstance(f.FieldType);
                        foreach (var item in list) fresh.Add(item is Object io && map.TryGetValue(io, out var ic) ? ic : item);
                        f.SetValue(this, fresh);
                    }
                }
        }

        internal virtual void Destroy()
        {
            if (this is MonoBehaviour mb) mb.SetLive(false);
            gameObject.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal override Component Clone()
        {
            var c = (MonoBehaviour)base.Clone();
            c.awoken = c.live = c.started = false;
            return c;
        }

        internal void SetLive(bool on)
        {
            if (live == on) return;
            live = on;
            if (on && !awoken)
            {
                awoken = true;
                Send("Awake");
            }
            Send(on ? "OnEnable" : "OnDisable");
            if (on && !started) Engine.pendingStart.Add(this);
        }

        internal void Send(string method)
        {
            var key = (GetType(), method);
            if (!methods.TryGetValue(key, out var m))
                methods[key] = m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try { m?.Invoke(this, null); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        public static void print(object message) => Debug.Log(message);

        /// <summary>Runs to the first yield now, then resumes at the end of each frame.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // The yielded value is ignored, so every yield waits one frame, and nothing stops the
            // routine when its object is deactivated or destroyed. Unity honours yield
            // instructions such as WaitForSeconds and stops coroutines in both cases.
            if (routine.MoveNext()) Engine.OnFrame(routine.MoveNext);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value); }

        public void SetParent(Transform p)
        {
            bool was = gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (was != gameObject.activeInHierarchy) gameObject.Propagate(!was);
        }

        /// <summary>
        /// A plain sum of local positions here, unlike Unity, whose world position also applies the
        /// parents' rotation and scale.
        /// </summary>
        public Vector3 position => parent == null ? localPosition : parent.position + localPosition;
        public int childCount => children.Count;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        /// <summary>Finds a descendant by a path of names such as "Menu/Play", active or not.</summary>
        public Transform Find(string path) =>
            path.Split('/').Aggregate(this, (t, n) => t?.children.FirstOrDefault(c => c.name == n));

        internal override Component Clone()
        {
            var t = (Transform)base.Clone();
            t.children = new List<Transform>();
            t.parentTransform = null;
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }

    /// <summary>The frame loop: Start before the first Update, then Update, then tweens, timers and coroutines.</summary>
    public static class Engine
    {
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Func<bool>> steps = new List<Func<bool>>();

        /// <summary>Runs step at the end of every frame while it returns true.</summary>
        public static void OnFrame(Func<bool> step) => steps.Add(step);

        public static void Frame(float deltaTime = 1f / 60)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            while (pendingStart.Count > 0)
            {
                var starting = pendingStart.ToList();
                pendingStart.Clear();
                foreach (var mb in starting.Where(m => m.live && !m.started))
                {
                    mb.started = true;
                    mb.Send("Start");
                }
            }
            foreach (var mb in Object.FindObjectsOfType<MonoBehaviour>().Where(m => m.live && m.started)) mb.Send("Update");
            foreach (var step in steps.ToList())
                if (!step()) steps.Remove(step);
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds * 60); i++) Frame();
        }

        /// <summary>Destroys every object and stops every timer, for a new scene.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.all.Where(g => g.transform.parent == null).ToList()) go.Destroy();
            GameObject.all.Clear();
            pendingStart.Clear();
            steps.Clear();
            Time.time = 0;
        }
    }

    /// <summary>Makes public serializable fields non-null, as Unity's serializer does.</summary>
    static class Serializer
    {
        internal static void Fill(object o)
        {
            // Only public fields are filled here, while Unity's serializer also handles non-public
            // fields marked SerializeField.
            foreach (var f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                var t = f.FieldType;
                if (f.GetValue(o) != null || typeof(Object).IsAssignableFrom(t)) continue;
                if (t.IsArray) { if (t.GetArrayRank() == 1) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0)); }
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) || t.IsSerializable && t.IsClass && t != typeof(string) && t.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(o, Activator.CreateInstance(t));
            }
        }
    }

    public static class Time
    {
        public static float deltaTime, time;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed numbers here, while Unity reports the device's real screen size.
        /// </summary>
        public static int sleepTimeout = -2, width = 720, height = 1280;
    }

    public enum SystemLanguage { English, Russian }

    public static class Application
    {
        /// <summary>
        /// Read from LANG here, with every language but Russian mapped to English, while Unity
        /// reports the device's language from its full list.
        /// </summary>
        public static SystemLanguage systemLanguage =>
            (Environment.GetEnvironmentVariable("LANG") ?? "").StartsWith("ru") ? SystemLanguage.Russian : SystemLanguage.English;
        public static bool isEditor => false;
        /// <summary>The host app's package name; its FileProvider answers to this name plus ".fileprovider".</summary>
        public static string identifier => "com.example.guitar";
        /// <summary>The setting UNITY_PERSISTENT_DATA_PATH moves it; tests set it to a folder of their own.</summary>
        public static string persistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "guitar-practice");
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("error: " + message);
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class WaitForEndOfFrame { }
    public class Camera : Behaviour { }

    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts one second here unless this is set, unlike Unity, where length is the
        /// clip's real duration and is read-only.
        /// </summary>
        public float length = 1;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        float end = -1;
        public bool isPlaying => Time.time < end;

        public void Play()
        {
            Debug.Log("play " + clip);
            end = Time.time + clip.length;
        }

        public void Stop()
        {
            if (isPlaying) Debug.Log("stop " + clip);
            end = -1;
        }
    }

    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static string loadedFrom;
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Store Data
        {
            get
            {
                if (loadedFrom != File)
                {
                    loadedFrom = File;
                    store = System.IO.File.Exists(File) ? System.Text.Json.JsonSerializer.Deserialize<Store>(System.IO.File.ReadAllText(File)) : new Store();
                }
                return store;
            }
        }

        static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, System.Text.Json.JsonSerializer.Serialize(Data));
        }

        /// <summary>
        /// Each set writes the file at once here, while Unity writes PlayerPrefs to disk on Save or
        /// when the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Data.ints[key] = value; Save(); }
        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) { Data.strings[key] = value; Save(); }
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key);
        public static void DeleteAll() { Data.ints.Clear(); Data.strings.Clear(); Save(); }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // Always true here, with the camera ignored, while Unity projects the point through
            // the camera onto the rectangle's plane.
            localPoint = new Vector2(screenPoint.x - rect.position.x, screenPoint.y - rect.position.y);
            return true;
        }
    }
}
