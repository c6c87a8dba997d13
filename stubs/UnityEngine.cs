// Stands in for the Unity engine (UnityEngine): objects, components, transforms, the frame loop and its services.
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
        [NonSerialized] internal bool dead;
        string n;
        public virtual string name { get => n; set => n = value; }

        // As in Unity, a destroyed object equals null.
        public static bool operator ==(Object a, Object b) => a is null || a.dead ? b is null || b.dead : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original);
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type t) => Component.all.FirstOrDefault(c => t.IsInstanceOfType(c) && c.go.activeInHierarchy);

        /// <summary>
        /// Destruction happens at once here and takes only a component, and no OnDestroy is sent,
        /// unlike Unity, which destroys after the current Update loop, accepts a GameObject too and
        /// sends OnDestroy.
        /// </summary>
        public static void Destroy(Component c)
        {
            c.go.comps.Remove(c);
            if (c is MonoBehaviour m) m.StopAllCoroutines();
            c.dead = true;
            Component.all.Remove(c);
        }

        // Copies the whole object with its children and components; references into the copy are
        // remapped to the copy's counterparts, then the copy wakes if it is active.
        static Object Clone(Object o)
        {
            var g = o is Component oc ? oc.go : (GameObject)o;
            var map = new Dictionary<Object, Object>();
            var r = Copy(g, map);
            r.name += "(Clone)";
            r.tr.localPosition = g.tr.position;
            r.tr.localRotation = g.tr.rotation;
            foreach (var e in map)
                if (e.Key is Component c && !(c is Transform)) CopyFields(c, (Component)e.Value, map);
            if (r.activeInHierarchy) GameObject.Wake(r);
            return map[o];
        }

        static GameObject Copy(GameObject g, Dictionary<Object, Object> map)
        {
            var n = new GameObject(g.name) { self = g.self };
            map[g] = n;
            map[g.tr] = n.tr;
            n.tr.localPosition = g.tr.localPosition;
            n.tr.localRotation = g.tr.localRotation;
            n.tr.localScale = g.tr.localScale;
            foreach (var c in g.comps)
                if (!(c is Transform)) n.Attach((Component)(map[c] = (Component)Activator.CreateInstance(c.GetType(), true)));
            foreach (var k in g.tr.kids) Copy(k.go, map).tr.SetParent(n.tr, false);
            return n;
        }

        // Serialized fields as Unity copies them: public ones of game scripts, all of the engine's own.
        static void CopyFields(Component a, Component b, Dictionary<Object, Object> map)
        {
            for (var t = a.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || t.Assembly == typeof(Object).Assembly))
                        f.SetValue(b, Remap(f.GetValue(a), map));
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var r) ? r : o;
            if (v is Array a)
            {
                var c = (Array)a.Clone();
                for (int i = 0; i < c.Length; i++) c.SetValue(Remap(c.GetValue(i), map), i);
                return c;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                var c = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in l) c.Add(Remap(x, map));
                return c;
            }
            return v;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal bool self = true;
        internal Transform tr;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            Attach(tr = new RectTransform());
            Transform.roots.Add(tr);
        }

        public Transform transform => tr;
        public bool activeSelf => self;
        public bool activeInHierarchy => self && (tr.p == null || tr.p.go.activeInHierarchy);

        /// <summary>
        /// Only Awake and coroutine stopping follow a change of state here; unlike Unity, no
        /// OnEnable or OnDisable is sent.
        /// </summary>
        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            self = value;
            Changed(was);
        }

        // Awake for what became active, coroutines stop for what became inactive.
        internal void Changed(bool was)
        {
            bool now = activeInHierarchy;
            if (!was && now) Wake(this);
            else if (was && !now) Sleep(this);
        }

        internal static void Wake(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
                if (c is MonoBehaviour m && !m.awoken && g.activeInHierarchy) m.Wake();
            foreach (var k in g.tr.kids.ToArray())
                if (k.go.activeInHierarchy) Wake(k.go);
        }

        static void Sleep(GameObject g)
        {
            foreach (var c in g.comps)
                if (c is MonoBehaviour m) m.StopAllCoroutines();
            foreach (var k in g.tr.kids) Sleep(k.go);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            comps.Add(c);
            Component.all.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type t)
        {
            foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(t, true);
            Attach(c);
            if (c is MonoBehaviour m && activeInHierarchy) m.Wake();
            return c;
        }

        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type t) => comps.FirstOrDefault(t.IsInstanceOfType);
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(l, includeInactive);
            return l.ToArray();
        }

        void Collect<T>(List<T> l, bool all)
        {
            l.AddRange(comps.OfType<T>());
            foreach (var k in tr.kids)
                if (all || k.go.self) k.go.Collect(l, all);
        }

        // Messages reach active objects only.
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            // A message that no component takes is dropped silently here, unlike Unity, whose
            // SendMessage by default logs an error when there is no receiver.
            foreach (var m in comps.OfType<MonoBehaviour>().ToArray())
            {
                var mi = MonoBehaviour.Method(m.GetType(), methodName, value);
                if (mi != null) m.Run(mi, mi.GetParameters().Length == 0 ? null : new[] { value });
            }
        }
    }

    public class Component : Object
    {
        internal static List<Component> all = new List<Component>();
        [NonSerialized] internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.tr;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field in this stub: setting it sends no OnEnable or OnDisable, unlike Unity's
        /// enabled property. A disabled script only stops getting Start, Update and OnGUI from
        /// Engine.Frame.
        /// </summary>
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // A message method as Unity finds it: by name, private too, in the script's own classes.
        internal static MethodInfo Method(Type type, string name, object value)
        {
            for (var t = type; t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var mi in t.GetMethods(Flags))
                {
                    var ps = mi.GetParameters();
                    if (mi.Name == name && (ps.Length == 0 || ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))))
                        return mi;
                }
            return null;
        }

        internal object Call(string name)
        {
            var key = (GetType(), name);
            if (!messages.TryGetValue(key, out var mi)) messages[key] = mi = Method(GetType(), name, null);
            return mi == null ? null : Run(mi, null);
        }

        // Like Unity, an exception in a script is logged and the frame goes on.
        internal object Run(MethodInfo mi, object[] args)
        {
            try { return mi.Invoke(this, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal void Wake()
        {
            awoken = true;
            Call("Awake");
        }

        internal bool Live => !dead && awoken && enabled && go.activeInHierarchy;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, routine = routine };
            Coroutine.all.Add(c);
            c.Step();
            return c;
        }

        /// <summary>
        /// A name that matches no method ends in a NullReferenceException here, because Method
        /// returns null. Unity instead logs an error that the coroutine couldn't be started.
        /// </summary>
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var mi = Method(GetType(), methodName, value);
            var c = StartCoroutine((IEnumerator)Run(mi, mi.GetParameters().Length == 0 ? null : new[] { value }));
            if (c != null) c.method = methodName;
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var c in Coroutine.all)
                if (c.owner == this && c.method == methodName) c.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in Coroutine.all)
                if (c.owner == this) c.done = true;
        }
    }

    public sealed class Coroutine
    {
        internal static List<Coroutine> all = new List<Coroutine>();
        internal MonoBehaviour owner;
        internal string method;
        internal bool done;
        internal int frame;
        internal IEnumerator routine;
        double wake;

        internal bool Ready => Time.now >= wake - 1e-6;

        // Runs to the next yield; WaitForSeconds waits on game time.
        internal void Step()
        {
            frame = Time.frameCount;
            try
            {
                if (!done && routine.MoveNext())
                {
                    // Only WaitForSeconds sets a wait. Any other yielded value, including a
                    // Coroutine or an IEnumerator, resumes on the next frame. Unity instead waits
                    // for a yielded coroutine to finish.
                    wake = routine.Current is WaitForSeconds w ? Time.now + w.seconds : 0;
                    return;
                }
            }
            catch (Exception x) { Debug.LogException(x); }
            done = true;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    // Stand-in only: the host's frame loop, one frame of 1/60 s each call.
    public static class Engine
    {
        /// <summary>
        /// Only Start, Update and OnGUI are sent, each once per frame, with coroutines resumed
        /// after Update. Unity also sends FixedUpdate, LateUpdate and other messages, and it calls
        /// OnGUI once per GUI event.
        /// </summary>
        public static void Frame()
        {
            Time.Tick();
            var ms = Component.all.OfType<MonoBehaviour>().ToArray();
            foreach (var m in ms)
                if (!m.started && m.Live)
                {
                    m.started = true;
                    m.Call("Start");
                }
            foreach (var m in ms)
                if (m.started && m.Live) m.Call("Update");
            foreach (var c in Coroutine.all.ToArray())
                if (!c.done && c.frame < Time.frameCount && c.Ready) c.Step();
            Coroutine.all.RemoveAll(c => c.done);
            foreach (var m in ms)
                if (m.started && m.Live) m.Call("OnGUI");
            Input.down.Clear();
            GUI.pressed = null;
        }
    }

    public class Transform : Component
    {
        internal static List<Transform> roots = new List<Transform>();
        [NonSerialized] internal Transform p;
        [NonSerialized] internal List<Transform> kids = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal List<Transform> sibs => p == null ? roots : p.kids;
        public Transform parent { get => p; set => SetParent(value); }
        public Transform root => p == null ? this : p.root;
        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];

        public Vector3 position
        {
            get => p == null ? localPosition : p.TransformPoint(localPosition);
            set => localPosition = p == null ? value : p.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => p == null ? localRotation : p.rotation * localRotation;
            set => localRotation = p == null ? value : Quaternion.Inverse(p.rotation) * value;
        }

        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => p == null ? localScale : Vector3.Scale(p.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 v)
        {
            var w = localPosition + localRotation * Vector3.Scale(localScale, v);
            return p == null ? w : p.TransformPoint(w);
        }

        public Vector3 InverseTransformPoint(Vector3 v)
        {
            var d = Quaternion.Inverse(localRotation) * ((p == null ? v : p.InverseTransformPoint(v)) - localPosition);
            return new Vector3(Div(d.x, localScale.x), Div(d.y, localScale.y), Div(d.z, localScale.z));
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            if (parent == p) return;
            bool was = go.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            var rot = rotation;
            sibs.Remove(this);
            p = parent;
            sibs.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                if (p != null)
                {
                    var s = p.lossyScale;
                    localScale = new Vector3(s.x == 0 ? localScale.x : scale.x / s.x, s.y == 0 ? localScale.y : scale.y / s.y, s.z == 0 ? localScale.z : scale.z / s.z);
                }
            }
            go.Changed(was);
        }

        public int GetSiblingIndex() => sibs.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            sibs.Remove(this);
            sibs.Insert(Mathf.Clamp(index, 0, sibs.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) => localRotation = (localRotation * Quaternion.AngleAxis(angle, axis)).normalized;

        public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation = (localRotation * Quaternion.Euler(xAngle, yAngle, zAngle)).normalized;

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = (q * rotation).normalized;
        }
    }

    // Every object in this stand-in is a UI object, so every transform is a RectTransform.
    public class RectTransform : Transform { }

    public static class RectTransformUtility
    {
        // Screen points are world points here.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }

    public class Camera : Behaviour { }
    public class Canvas : Behaviour { public Camera worldCamera; }
    public class Collider : Behaviour { }
    public class CanvasGroup : Behaviour { public float alpha = 1; }

    public class CanvasRenderer : Component
    {
        float alpha = 1;
        public void SetAlpha(float alpha) => this.alpha = alpha;
        public float GetAlpha() => alpha;
    }

    public class Sprite : Object
    {
        // Stand-in only: a blank sprite that has just a name.
        public Sprite(string name) => this.name = name;
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;
        public string text { get; }
        public override string ToString() => text;
    }

    public class AudioClip : Object
    {
        // As in Unity, scripts make no clips: the scene (the start program) has them.
        internal AudioClip(string name) => this.name = name;
    }

    // Nothing is heard here.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public void Play() { }
        public void Stop() { }
    }

    public class Animator : MonoBehaviour
    {
        List<(int value, float seconds, string message)> events = new List<(int, float, string)>();

        // Stand-in only: the clip of state value sends message to this object seconds after it starts.
        public void AddEvent(int value, float seconds, string message) => events.Add((value, seconds, message));

        /// <summary>
        /// The parameter name is ignored in this stub: every event added for that value fires,
        /// whatever the parameter is called. In Unity, Animator is not a MonoBehaviour, and it
        /// drives states from its controller.
        /// </summary>
        public void SetInteger(string name, int value)
        {
            foreach (var e in events)
                if (e.value == value) StartCoroutine(Fire(e.seconds, e.message));
        }

        IEnumerator Fire(float seconds, string message)
        {
            yield return new WaitForSeconds(seconds);
            SendMessage(message);
        }
    }

    public class AnimationCurve
    {
        float t0, v0, t1, v1;
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) => new AnimationCurve { t0 = timeStart, v0 = valueStart, t1 = timeEnd, v1 = valueEnd };
        public float Evaluate(float time) => Mathf.Lerp(v0, v1, (time - t0) / (t1 - t0));
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4 }
    public enum Space { Self }
    public enum KeyCode { None = 0, Escape = 27 }

    public class HideInInspectorAttribute : Attribute { }

    public class RequireComponent : Attribute
    {
        internal Type type;
        public RequireComponent(Type requiredComponent) => type = requiredComponent;
    }

    // The virtual clock: fixed frames of 1/60 s, scaled by timeScale.
    public static class Time
    {
        internal static double now;
        public static float timeScale = 1f;
        public static int frameCount { get; private set; }
        public static float unscaledDeltaTime => 1f / 60;
        public static float deltaTime => unscaledDeltaTime * timeScale;
        public static float time => (float)now;

        internal static void Tick()
        {
            frameCount++;
            now += timeScale / 60.0;
        }
    }

    // A small xorshift generator, so a seed gives the same game every run.
    public static class Random
    {
        static uint s = (uint)Environment.TickCount | 1;

        public static void InitState(int seed)
        {
            s = (uint)seed * 2654435761u ^ 0x5bd1e995u;
            if (s == 0) s = 1;
            for (int i = 0; i < 4; i++) Next();
        }

        static uint Next()
        {
            s ^= s << 13;
            s ^= s >> 17;
            s ^= s << 5;
            return s;
        }

        public static int Range(int min, int max) => max <= min ? min : min + (int)(Next() % (uint)(max - min));
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine(message);
        public static void LogException(Exception exception) => Console.WriteLine(exception);
    }

    public static class Application
    {
        // Set by the host before the scene loads.
        public static string persistentDataPath = ".";
        // Stand-in only: the host ends after the frame in which Quit was called.
        public static bool quitRequested;
        public static void Quit() => quitRequested = true;
    }

    // Kept in a file in persistentDataPath, read on first use; values carry their type as in Unity.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> d;
        static string file => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> D => d ??= File.Exists(file) ? LitJson.JsonMapper.ToObject<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
        static string Get(string key, char type) => D.TryGetValue(key, out var v) && v[0] == type ? v.Substring(1) : null;

        public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string v ? int.Parse(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        public static void SetInt(string key, int value) => D[key] = "i" + value;
        public static void SetString(string key, string value) => D[key] = "s" + value;
        public static bool HasKey(string key) => D.ContainsKey(key);
        public static void DeleteKey(string key) => D.Remove(key);

        /// <summary>
        /// Only this call writes the file, and values set before it are lost if the host ends
        /// without calling it. Unity also saves PlayerPrefs by itself when the application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(file, LitJson.JsonMapper.ToJson(D));
        }
    }

    public static class Resources
    {
        // Text assets shipped beside the program in Resources/ (.xml files).
        public static T Load<T>(string path) where T : Object
        {
            var f = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".xml");
            return File.Exists(f) ? new TextAsset(File.ReadAllText(f)) { name = Path.GetFileName(path) } as T : null;
        }
    }

    // What the player pressed this frame (set by the host, cleared after the frame).
    public static class Input
    {
        public static HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public static class GUI
    {
        public static string pressed;
        /// <summary>
        /// The rectangle is ignored in this stub. A button counts as clicked when its label equals
        /// the text the host put in pressed for this frame, so two buttons with the same label both
        /// report a click.
        /// </summary>
        public static bool Button(Rect position, string text) => text == pressed;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed value here, unlike Unity, which reports the real width of the window or screen.
        /// </summary>
        public static int width => 1280;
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
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI, Deg2Rad = PI / 180, Rad2Deg = 180 / PI;
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int i) => Math.Abs(i);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => Clamp(v, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Repeat(float t, float length) => Clamp(t - (float)Math.Floor(t / length) * length, 0, length);
        public static float PingPong(float t, float length) => length - Abs(Repeat(t, length * 2) - length);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public float sqrMagnitude => x * x + y * y;
        public float magnitude => Mathf.Sqrt(sqrMagnitude);
        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => a * d;
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x:F1}, {y:F1})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => Mathf.Sqrt(sqrMagnitude);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            var n = axis.normalized;
            float h = angle * Mathf.Deg2Rad / 2, s = Mathf.Sin(h);
            return new Quaternion(n.x * s, n.y * s, n.z * s, Mathf.Cos(h));
        }

        // Unity's order: z, then x, then y.
        public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);
        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        internal Quaternion normalized
        {
            get
            {
                float m = Mathf.Sqrt(x * x + y * y + z * z + w * w);
                return new Quaternion(x / m, y / m, z / m, w / m);
            }
        }

        // Each angle in [0, 360).
        public Vector3 eulerAngles
        {
            get
            {
                float sx = 2 * (w * x - y * z), ex, ey, ez = 0;
                if (Math.Abs(sx) > 0.99999f)
                {
                    ex = Math.Sign(sx) * 90;
                    ey = (float)Math.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z)) * Mathf.Rad2Deg;
                }
                else
                {
                    ex = (float)Math.Asin(sx) * Mathf.Rad2Deg;
                    ey = (float)Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y)) * Mathf.Rad2Deg;
                    ez = (float)Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z)) * Mathf.Rad2Deg;
                }
                return new Vector3(Deg(ex), Deg(ey), Deg(ez));
            }
        }

        static float Deg(float a)
        {
            a %= 360;
            a = a < 0 ? a + 360 : a;
            return a >= 360 ? 0 : a;
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            var t = 2 * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }
    }
}
