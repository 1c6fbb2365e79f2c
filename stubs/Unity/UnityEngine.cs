// Stand-in for the Unity engine (UnityEngine): only the members that the game's scripts call, plus
// PlayerLoop, through which the player (player/) drives frames, scenes, input and application events.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool Alive(Object o) => o is not null && !o.destroyed;
        // A destroyed object compares equal to null, as in Unity
        public static bool operator ==(Object a, Object b) => Alive(a) ? Alive(b) && ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        // Takes effect at the end of the frame
        public static void Destroy(Object obj) => PlayerLoop.destroyQueue.Add(obj);

        // Clones the object with its children and components; references inside it point at the clone
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = Copy(original, map);
            clone.name = original.name + "(Clone)";
            foreach (Component c in map.Values.OfType<Component>())
                foreach (FieldInfo f in ComponentFields(c.GetType()))
                    if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object copy))
                        f.SetValue(c, copy);
            clone.transform.SetParent(parent);
            return clone;
        }

        // The fields that a component's own classes declare
        internal static IEnumerable<FieldInfo> ComponentFields(Type type)
        {
            for (Type t = type; t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(original.name);
            clone.SetActive(original.activeSelf);
            clone.transform.localScale = original.transform.localScale;
            clone.transform.eulerAngles = original.transform.eulerAngles;
            map[original] = clone;
            map[original.transform] = clone.transform;
            foreach (Component c in original.components.Where(c => c is not Transform))
            {
                // MemberwiseClone is shallow: a list field of the clone is the same list as the
                // original's, unlike Unity, which gives the clone its own copy of serialized
                // fields.
                var copy = (Component)c.MemberwiseClone();
                copy.gameObject = clone;
                // Awake and Start run for the clone at the next Step, unlike Unity, which runs
                // Awake on an active clone during Instantiate itself.
                if (copy is MonoBehaviour mb) mb.awoken = mb.started = false;
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, map).transform.SetParent(clone.transform);
            return clone;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            PlayerLoop.roots.Add(this);
        }

        /// <summary>
        /// Only flips the flag: no OnEnable or OnDisable is sent, unlike Unity, and coroutines of
        /// an inactive object keep running.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        // Serialized fields start as Unity leaves them: strings "" and lists empty
        public T AddComponent<T>() where T : Component, new()
        {
            // Awake waits for the next Step, unlike Unity, which runs it inside AddComponent on an
            // active object.
            var c = new T { gameObject = this, name = name };
            foreach (FieldInfo f in ComponentFields(typeof(T)))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.GetValue(c) == null)
                {
                    if (f.FieldType == typeof(string)) f.SetValue(c, "");
                    else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
                }
            components.Add(c);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject?.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        Vector3 angles;
        public Transform parent { get; private set; }
        public Vector3 localScale = new Vector3(1, 1, 1);
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        // Unity keeps the angles in [0, 360)
        public Vector3 eulerAngles
        {
            get => angles;
            // Each axis is stored as given, wrapped: -90 becomes (-90 % 360 + 360) % 360 = 270.
            // Unity stores a rotation quaternion, so it can read back an equivalent but different
            // triple, for example when x is set past 90.
            set => angles = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z));
        }
        static float Wrap(float a) => (a % 360f + 360f) % 360f;

        public void SetParent(Transform p)
        {
            if (parent != null) parent.children.Remove(this); else PlayerLoop.roots.Remove(gameObject);
            parent = p;
            if (p != null) p.children.Add(this); else PlayerLoop.roots.Add(gameObject);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public static void print(object message) => Debug.Log(message);

        // Runs the routine at once up to its first yield
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine };
            PlayerLoop.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            StartCoroutine(Repeat(m, time, repeatRate));
        }

        IEnumerator Repeat(MethodInfo m, float time, float repeatRate)
        {
            yield return new WaitForSeconds(time);
            while (true)
            {
                m.Invoke(this, null);
                yield return new WaitForSeconds(repeatRate);
            }
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        float until;

        internal void Step()
        {
            try
            {
                done = done || !routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.Log(e);
                done = true;
            }
            if (routine.Current is WaitForSeconds w) until = Time.time + w.seconds;
        }

        internal bool Ready(bool endOfFrame) => routine.Current switch
        {
            WaitForSeconds => !endOfFrame && Time.time >= until,
            WaitForEndOfFrame => endOfFrame,
            AsyncOperation op => !endOfFrame && op.isDone,
            _ => !endOfFrame,
        };
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame { }

    public class AsyncOperation
    {
        internal Func<bool> finished;
        public bool isDone => finished();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        // The maximum is excluded; an empty range gives the minimum
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : random.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 until SetResolution is called, unlike Unity, which reports the
        /// real screen.
        /// </summary>
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static int sleepTimeout { get; set; }
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public class Display
    {
        public static Display main = new Display();
        public int systemWidth => Screen.width;
        public int systemHeight => Screen.height;
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        // The device's connectivity: the player switches it off and on
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Only sets the flag that the player's loop checks; unlike Unity, no OnApplicationQuit is
        /// sent on this path.
        /// </summary>
        public static void Quit() => PlayerLoop.isQuitRequested = true;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; } = Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
    }

    // Kept in a JSON file, so that it lasts across runs
    public static class PlayerPrefs
    {
        public static string path = Environment.GetEnvironmentVariable("PLAYER_PREFS") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GreenChakri", "playerprefs.json");

        static Dictionary<string, string> Load() => File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        static void Store(Dictionary<string, string> prefs)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonConvert.SerializeObject(prefs));
        }

        public static string GetString(string key, string defaultValue) => Load().TryGetValue(key, out string value) ? value : defaultValue;
        public static void SetString(string key, string value) { var prefs = Load(); prefs[key] = value; Store(prefs); }
        public static void DeleteKey(string key) { var prefs = Load(); prefs.Remove(key); Store(prefs); }
        public static void DeleteAll() => Store(new Dictionary<string, string>());
        /// <summary>
        /// Does nothing, since SetString and DeleteKey already write the file on every call; Unity
        /// holds changes until Save or quit.
        /// </summary>
        public static void Save() { }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft also serializes public properties, unlike Unity's JsonUtility, which takes
        /// only public fields and fields marked SerializeField.
        /// </summary>
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
    }

    public enum KeyCode
    {
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
    }

    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public class AnimationCurve
    {
        float t0, v0, t1, v1;

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve { t0 = timeStart, v0 = valueStart, t1 = timeEnd, v1 = valueEnd };

        // Clamped past the first and last keys
        public float Evaluate(float time)
        {
            float s = Math.Clamp((time - t0) / (t1 - t0), 0f, 1f);
            return v0 + (v1 - v0) * s * s * (3 - 2 * s);
        }
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class Animator : MonoBehaviour { }

    // The speaker: each sound played goes to the log
    public class AudioSource : MonoBehaviour
    {
        public void PlayOneShot(AudioClip clip) => Debug.Log("Sound: " + clip.name);
    }

    // Posts onto the frame loop's thread: drained at the start of each frame
    sealed class FrameSynchronizationContext : SynchronizationContext
    {
        internal readonly ConcurrentQueue<(SendOrPostCallback, object)> posted = new ConcurrentQueue<(SendOrPostCallback, object)>();
        public override void Post(SendOrPostCallback d, object state) => posted.Enqueue((d, state));
    }

    // The engine's frame loop, driven by the player
    public static class PlayerLoop
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Object> destroyQueue = new List<Object>();
        static readonly FrameSynchronizationContext context = new FrameSynchronizationContext();
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static bool isQuitRequested { get; internal set; }
        public static void KeyDown(KeyCode key) => Input.down.Add(key);

        public static void Step()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            float now = (float)clock.Elapsed.TotalSeconds;
            Time.deltaTime = now - Time.time;
            Time.time = now;
            while (context.posted.TryDequeue(out var post)) Safely(() => post.Item1(post.Item2));

            var active = Behaviours().ToList();
            foreach (var b in active.Where(b => !b.awoken)) { b.awoken = true; Send(b, "Awake"); }
            foreach (var b in active.Where(b => !b.started)) { b.started = true; Send(b, "Start"); }
            foreach (var b in active.Where(b => !b.destroyed)) Send(b, "Update");
            RunCoroutines(false);
            RunCoroutines(true);

            foreach (Object o in destroyQueue.ToList()) Remove(o);
            destroyQueue.Clear();
            Input.down.Clear();
            SceneManagement.SceneManager.Finish();
        }

        // OnApplicationQuit, OnApplicationPause, OnApplicationFocus and the like, to every active script
        public static void Broadcast(string message, params object[] args)
        {
            foreach (var b in Behaviours().ToList()) Send(b, message, args);
        }

        internal static void Clear()
        {
            foreach (GameObject root in roots.ToList()) Remove(root);
        }

        static IEnumerable<MonoBehaviour> Behaviours() => ActiveObjects().SelectMany(o => o.Item1.components.OfType<MonoBehaviour>());

        // The scene's active objects in tree order, each with its path from the root
        public static IEnumerable<(GameObject, string)> ActiveObjects() => roots.ToList().SelectMany(root => Walk(root, root.name));

        static IEnumerable<(GameObject, string)> Walk(GameObject g, string path)
        {
            if (!g.activeSelf || g.destroyed) return Enumerable.Empty<(GameObject, string)>();
            return new[] { (g, path) }.Concat(g.transform.children.ToList().SelectMany(c => Walk(c.gameObject, path + "/" + c.gameObject.name)));
        }

        static void Send(MonoBehaviour b, string message, params object[] args)
        {
            var key = (b.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo m))
                messages[key] = m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null) Safely(() => m.Invoke(b, args));
        }

        static void Safely(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.Log(e.InnerException ?? e); }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            // Coroutines stop only when their owner is destroyed; Unity also stops them when the
            // object is deactivated.
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
            foreach (Coroutine c in coroutines.ToList())
                if (!c.done && !c.owner.destroyed && c.Ready(endOfFrame)) c.Step();
        }

        static void Remove(Object o)
        {
            if (o is GameObject g)
            {
                foreach (Transform child in g.transform.children.ToList()) Remove(child.gameObject);
                if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform); else roots.Remove(g);
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().Where(b => b.awoken)) Send(b, "OnDestroy");
                foreach (Component c in g.components) c.destroyed = true;
            }
            else if (o is Component c) c.gameObject.components.Remove(c);
            o.destroyed = true;
        }
    }
}
