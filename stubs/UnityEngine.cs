// Stand-in for the Unity engine, its SceneManagement and UI: called members only. No renderer: texts, shown or hidden
// objects and played clips print themselves. Engine.Frame runs behaviours, coroutines and tweens in game time.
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
        public string name;
        private bool _destroyed;

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o._destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Destruction happens at once here, unlike Unity, which delays it until the end of the
        /// current frame.
        /// </summary>
        public static void Destroy(Object o) => o.OnDestroyed();
        internal virtual void OnDestroyed() => _destroyed = true;
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            activeSelf = value;
            Console.WriteLine(name + (value ? ": shown" : ": hidden"));
        }

        public void SendMessage(string method, object arg)
        {
            components.OfType<MonoBehaviour>().ToList().ForEach(b => b.Call(method, arg));
        }

        internal override void OnDestroyed()
        {
            base.OnDestroyed();
            components.ForEach(c => c.OnDestroyed());
            all.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        private readonly List<Transform> _children = new List<Transform>();
        public Vector3 localScale = new Vector3(1, 1, 1);
        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];
        public void SetParent(Transform parent) => parent?._children.Add(this);
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);

        internal void Call(string method, params object[] args) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);

        internal override void OnDestroyed()
        {
            base.OnDestroyed();
            Call("OnDestroy");
        }
    }

    public static class Engine
    {
        private static readonly List<(Object owner, IEnumerator body, float wakeAt)> _routines = new List<(Object, IEnumerator, float)>();

        internal static void Run(Object owner, IEnumerator body) => Step((owner, body, 0));

        internal static void Stop(Object owner) => _routines.RemoveAll(r => ReferenceEquals(r.owner, owner));

        private static void Step((Object owner, IEnumerator body, float wakeAt) r)
        {
            _routines.Remove(r);
            if (r.owner && r.body.MoveNext())
            {
                _routines.Add((r.owner, r.body, Time.time + (r.body.Current is WaitForSeconds w ? w.seconds : 0)));
            }
        }

        /// <summary>
        /// Only each object's own flag counts, so a shown child of a hidden parent still runs,
        /// unlike Unity, where a hidden parent stops it.
        /// </summary>
        private static List<MonoBehaviour> Behaviours() =>
            GameObject.all.Where(g => g.activeSelf).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();

        // One frame: Awake then Start on new active behaviours, FixedUpdate and Update, then the coroutines due.
        public static void Frame()
        {
            // Every frame lasts one fixed step times timeScale, unlike Unity, where deltaTime
            // follows real frame time.
            Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            var fresh = Behaviours().Where(b => !b.started).ToList();
            fresh.ForEach(b => b.started = true);
            // Awake waits for the next frame here, unlike Unity, which calls it inside
            // AddComponent on an active object.
            fresh.ForEach(b => b.Call("Awake"));
            fresh.Where(b => b).ToList().ForEach(b => b.Call("Start"));
            foreach (var b in Behaviours())
            {
                b.Call("FixedUpdate");
                b.Call("Update");
            }
            _routines.Where(r => r.wakeAt < Time.time).ToList().ForEach(Step);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
        public static Vector3 zero => new Vector3(0, 0, 0);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1);
        public static Color Lerp(Color x, Color y, float t) => new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
    }

    public class Light : Component { public float intensity; }

    public class AudioSource : Component { public void PlayOneShot(AudioClip clip) => Console.WriteLine("♪ " + clip.name); }

    public class AudioClip : Object { }

    public class Material : Object { }

    public class Renderer : Component { public Material[] materials; }

    public class Collider : Component { }

    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor;
    }

    public static class PlayerPrefs
    {
        private const string FileName = "prefs.txt";
        private static readonly Dictionary<string, string> _values = File.Exists(FileName)
            ? File.ReadAllLines(FileName).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static int GetInt(string key, int defaultValue) => _values.TryGetValue(key, out var v) ? int.Parse(v) : defaultValue;
        public static string GetString(string key, string defaultValue) => _values.GetValueOrDefault(key, defaultValue);

        /// <summary>
        /// Every SetInt rewrites prefs.txt, unlike Unity, which keeps prefs in platform storage and
        /// writes them on Save or quit.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            _values[key] = value.ToString();
            File.WriteAllLines(FileName, _values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Application { public static int targetFrameRate; }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();
        public static float value => (float)_random.NextDouble();
        public static int Range(int min, int max) => _random.Next(min, max);
    }

    public static class Mathf { public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max); }

    public static class Time { public static float timeScale = 1, fixedDeltaTime = 0.02f, deltaTime, time; }

    // No physics engine: it counts the time simulated.
    public static class Physics
    {
        public static float simulated;
        public static void Simulate(float step) => simulated += step;
    }

    public class SerializeField : Attribute { }

    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height = 8) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public int buildIndex; }

    public static class SceneManager
    {
        public static readonly List<Action> scenes = new List<Action>();
        private static Scene _active;

        public static Scene GetActiveScene() => _active;

        // Destroys every object, then builds the scene registered under that index.
        public static void LoadScene(int index)
        {
            // The new scene is built at once, unlike Unity, which finishes loading in the next
            // frame.
            GameObject.all.ToList().ForEach(Object.Destroy);
            _active.buildIndex = index;
            scenes[index]();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Component { public Color color; }

    public class Image : Graphic { }

    public class Text : Graphic
    {
        private string _text;

        public string text
        {
            get => _text;
            set => Console.WriteLine(gameObject.name + ": " + (_text = value));
        }
    }
}
