// Stand-in for the Unity engine: the frame loop, coroutines, trigger contacts, scenes and output.
// Engine is the stand-in's own entry point for the host (the example and the tests).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object target, double at)> destroys = new List<(Object, double)>();
        static HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static string requestedScene;
        static int frame;
        static double scaledTime;

        public static string SceneName { get; private set; }
        public static float SecondsPlayed { get; private set; }
        public static bool QuitRequested { get; internal set; }

        /// <summary>Registers a scene builder; the order of calls is the build order.</summary>
        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        /// <summary>Keeps an object tree out of the scene, as a prefab; call before adding to it.</summary>
        public static void KeepAsPrefab(GameObject prefab) => prefab.isPrefab = true;

        internal static void Print(string line) => Console.WriteLine(line);

        /// <summary>Destroys every object and builds the named scene at once.</summary>
        public static void Load(string name)
        {
            foreach (var g in objects) g.destroyed = true;
            objects.Clear();
            coroutines.Clear();
            destroys.Clear();
            contacts.Clear();
            requestedScene = null;
            SceneName = name;
            Print("scene loaded: " + name);
            scenes.First(s => s.name == name).build();
        }

        internal static void RequestLoad(string name) => requestedScene = name;
        internal static void RequestLoad(int buildIndex) => requestedScene = scenes[buildIndex].name;

        internal static bool InScene(GameObject g)
        {
            for (; g != null; g = g.transform.parent?.gameObject)
                if (g.destroyed || g.isPrefab) return false;
            return true;
        }

        internal static bool Live(GameObject g) => InScene(g) && g.activeInHierarchy;

        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(Live);

        internal static IEnumerable<T> Find<T>() => LiveObjects().SelectMany(g => g.components).OfType<T>();

        /// <summary>Runs one frame of the given length in seconds.</summary>
        public static void Step(float seconds)
        {
            frame++;
            SecondsPlayed += seconds;
            Time.deltaTime = seconds * Time.timeScale;
            scaledTime += Time.deltaTime;
            Input.NextFrame();
            foreach (var b in Find<MonoBehaviour>().Where(b => !b.started).ToList())
            {
                Awake(b);
                b.started = true;
                if (Call(b, "Start") is IEnumerator routine) StartCoroutine(b, routine);
            }
            Contacts();
            foreach (var b in Find<MonoBehaviour>().Where(b => b.started).ToList())
                if (Live(b.gameObject)) Call(b, "Update");
            foreach (var c in coroutines.ToList())
                if (!c.done && c.frame < frame && scaledTime >= c.resumeAt) Resume(c);
            coroutines.RemoveAll(c => c.done);
            foreach (var d in destroys.Where(d => d.at <= scaledTime).ToList())
            {
                destroys.Remove(d);
                if (d.target is GameObject g) DestroyTree(g);
                else d.target.destroyed = true;
            }
            if (requestedScene != null) Load(requestedScene);
        }

        internal static void Awake(Component component)
        {
            if (component is MonoBehaviour b && !b.awoken && Live(b.gameObject))
            {
                b.awoken = true;
                Call(b, "Awake");
            }
        }

        internal static void Destroy(Object target, float delay) => destroys.Add((target, scaledTime + delay));

        static void DestroyTree(GameObject g)
        {
            g.destroyed = true;
            objects.Remove(g);
            foreach (var child in g.transform.children.ToList()) DestroyTree(child.gameObject);
            g.transform.SetParentLocal(null);
        }

        internal static GameObject Instantiate(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var copy = Clone(original, null, map);
            foreach (var component in map.Values.OfType<Component>())
                for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(component) is Object value && map.TryGetValue(value, out var mapped))
                            field.SetValue(component, mapped);
            foreach (var component in map.Values.OfType<Component>().ToList()) Awake(component);
            return copy;
        }

        static GameObject Clone(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.transform.SetParentLocal(parent);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localEulerAngles = original.transform.localEulerAngles;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var component in original.components.Where(c => c != original.transform))
                map[component] = copy.Attach(component.Clone());
            foreach (var child in original.transform.children) Clone(child.gameObject, copy.transform, map);
            return copy;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Resume(c);
            return c;
        }

        static void Resume(Coroutine c)
        {
            if (!Live(c.owner.gameObject)) c.done = true;
            else if (!Run(() => c.routine.MoveNext())) c.done = true;
            else
            {
                c.frame = frame;
                // Any yielded value other than WaitForSeconds, including another coroutine, waits
                // one frame, unlike Unity, which waits for a yielded coroutine to finish.
                c.resumeAt = scaledTime + (c.routine.Current is WaitForSeconds w ? w.seconds : 0);
            }
        }

        internal static void StopInactiveCoroutines()
        {
            foreach (var c in coroutines)
                if (!Live(c.owner.gameObject)) c.done = true;
        }

        /// <summary>Each active collider is a circle, radius half its larger side, around its offset.</summary>
        static void Contacts()
        {
            // Every pair of live box colliders is tested and messaged, with no trigger flag or
            // Rigidbody2D needed, unlike Unity, which sends trigger messages only when a collider
            // is a trigger and a Rigidbody2D is involved.
            var colliders = Find<BoxCollider2D>().ToList();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if (Overlap(colliders[i], colliders[j])) now.Add((colliders[i], colliders[j]));
            foreach (var pair in now) Send(pair, contacts.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var pair in contacts.Where(p => !now.Contains(p)).ToList()) Send(pair, "OnTriggerExit2D");
            contacts = now;
        }

        static bool Overlap(BoxCollider2D a, BoxCollider2D b)
        {
            Vector3 d = Centre(a) - Centre(b);
            float reach = (Math.Max(a.size.x, a.size.y) + Math.Max(b.size.x, b.size.y)) / 2;
            return d.x * d.x + d.y * d.y < reach * reach;
        }

        static Vector3 Centre(Collider2D c) => c.transform.position + ((Vector3)c.offset).Turned(c.transform.Angle);

        static void Send((BoxCollider2D a, BoxCollider2D b) pair, string message)
        {
            Message(pair.a.gameObject, message, pair.b);
            Message(pair.b.gameObject, message, pair.a);
        }

        static void Message(GameObject target, string message, Collider2D other)
        {
            foreach (var b in target.components.OfType<MonoBehaviour>().ToList())
                if (Live(target)) Call(b, message, other);
        }

        /// <summary>Calls a handler by name, private ones too, as the engine does.</summary>
        static object Call(MonoBehaviour b, string name, params object[] args)
        {
            var key = (b.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
                methods[key] = method = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null) return null;
            return Run(() => method.Invoke(b, method.GetParameters().Length == 0 ? null : args));
        }

        /// <summary>A script's exception is printed and the frame goes on, as in the engine.</summary>
        static T Run<T>(Func<T> action)
        {
            try { return action(); }
            catch (Exception e)
            {
                Print("exception: " + ((e as TargetInvocationException)?.InnerException ?? e));
                return default;
            }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int frame;
        internal double resumeAt;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
    }

    /// <summary>
    /// Only eight keys, numbered from 0 here, unlike Unity's KeyCode, whose values follow character
    /// codes, such as A at 97.
    /// </summary>
    public enum KeyCode { A, D, S, W, Space, Alpha1, Alpha2, Alpha3 }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> before = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

        /// <summary>Stand-in only: the host presses a key until it releases it.</summary>
        public static void Hold(KeyCode key) => held.Add(key);
        public static void Release(KeyCode key) => held.Remove(key);

        internal static void NextFrame()
        {
            down = new HashSet<KeyCode>(held.Except(before));
            up = new HashSet<KeyCode>(before.Except(held));
            before = new HashSet<KeyCode>(held);
        }

        public static bool GetKey(KeyCode key) => before.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
    }
}
