// Stand-in for the Unity engine: only the members that the game's scripts and the console player call.
// It draws and plays nothing; it keeps the scene's objects, runs their life cycle, coroutines and scene switches.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;
    }

    // The host's part: what the Unity player does around the scripts.
    public static class Host
    {
        public static System.Action<string> BuildScene;   // filled by the host: makes the named scene's objects
        public static float Step = 0.1f;                  // game time a frame, in seconds
        public static float Time;
        public static List<GameObject> Roots = new List<GameObject>();
        internal static List<Coroutine> Coroutines = new List<Coroutine>();
        internal static bool Clicked, ClickThisFrame;
        internal static string Pending;
        internal static AsyncOperation PendingOperation;

        public static int Running => Coroutines.Count;
        public static void Click() { Clicked = true; }

        public static IEnumerable<GameObject> All() => Roots.ToList().SelectMany(r => r.transform.Tree()).Select(t => t.gameObject);

        public static List<MonoBehaviour> Behaviours() => All().SelectMany(o => o.Components).OfType<MonoBehaviour>().ToList();

        public static void Frame()
        {
            Time += Step;
            ClickThisFrame = Clicked;
            Clicked = false;
            var coroutines = Coroutines.ToList();
            foreach (var b in Behaviours())
            {
                if (!b.gameObject.activeInHierarchy) continue;
                if (!b.Started)
                {
                    b.Started = true;
                    b.Call("Start");
                }
                b.Call("Update");
            }
            foreach (var c in coroutines)
            {
                if (c.Ready()) c.Resume();
            }
            ClickThisFrame = false;
            if (Pending != null) Load();
        }

        static void Load()
        {
            string scene = Pending;
            Pending = null;
            Coroutines.Clear();
            Roots.Clear();
            SceneManager.Current = scene;
            BuildScene(scene);
            // Awake runs here for every behaviour, including those on inactive objects, and only
            // after the whole scene is built; Unity skips Awake on objects that start inactive.
            foreach (var b in Behaviours()) b.Call("Awake");
            if (PendingOperation != null)
            {
                PendingOperation.progress = 1f;
                PendingOperation.isDone = true;
                PendingOperation = null;
            }
        }
    }

    public class GameObject : Object
    {
        internal List<Component> Components = new List<Component>();
        public Transform transform;
        public bool activeSelf = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.Roots.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes here; Unity also runs OnEnable or OnDisable, and Awake on first
        /// activation.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(System.Type type)
        {
            var c = (Component)System.Activator.CreateInstance(type);
            c.gameObject = this;
            Components.Add(c);
            return c;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// This stub also finds inactive objects, unlike Unity, which returns only active ones.
        /// </summary>
        public static GameObject Find(string name) => Host.All().FirstOrDefault(o => o.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Transform parent;
        List<Transform> children = new List<Transform>();
        public Vector3 localPosition;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        /// <summary>
        /// A null parent throws here and the old parent keeps the child in its list, while Unity
        /// detaches the child to the root and moves it.
        /// </summary>
        public void SetParent(Transform p)
        {
            parent = p;
            p.children.Add(this);
            Host.Roots.Remove(gameObject);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t?.children.FirstOrDefault(c => c.gameObject.name == part);
            }
            return t;
        }

        internal IEnumerable<Transform> Tree() => new[] { this }.Concat(children.SelectMany(c => c.Tree()));
    }

    public class MonoBehaviour : Component
    {
        internal bool Started;

        internal object Call(string method)
        {
            var m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, System.Type.EmptyTypes);
            return m?.Invoke(this, null);
        }

        public void StartCoroutine(string methodName)
        {
            var c = new Coroutine { Routine = (IEnumerator)Call(methodName) };
            Host.Coroutines.Add(c);
            c.Resume();
        }
    }

    public class Coroutine
    {
        internal IEnumerator Routine;
        float until;

        internal bool Ready()
        {
            var wait = Routine.Current;
            if (wait is WaitForSeconds) return Host.Time >= until - 0.0001f;
            if (wait is AsyncOperation op) return op.isDone;
            return true;
        }

        internal void Resume()
        {
            if (!Routine.MoveNext())
            {
                Host.Coroutines.Remove(this);
            }
            else if (Routine.Current is WaitForSeconds w)
            {
                until = Host.Time + w.seconds;
            }
        }
    }

    public class WaitForSeconds
    {
        public float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation
    {
        public bool isDone;
        public float progress;
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public class Camera : Component
    {
        public Rect rect = new Rect(0, 0, 1, 1);
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Input
    {
        public static bool GetMouseButtonDown(int button) => button == 0 && Host.ClickThisFrame;
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", path + ".csv");
            // Only a .csv file next to the program loads, and always as a TextAsset; Unity loads
            // any asset type from the build.
            return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
        }
    }

    public static class JsonUtility
    {
        static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// System.Text.Json also writes public properties, which Unity's JsonUtility leaves out.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public static class Application
    {
        public static string persistentDataPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "UnityRpg");
        public static void Quit() { System.Environment.Exit(0); }
    }

    public static class Debug
    {
        public static void Log(object message) { System.Console.Error.WriteLine(message); }
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Pow(float f, float p) => (float)System.Math.Pow(f, p);
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        /// <summary>
        /// The maximum is never returned here, whereas Unity's float Range includes it.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public class AudioClip : Object { }

    public class Sprite : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        /// <summary>
        /// These play no sound.
        /// </summary>
        public void Play() { }
        public void Stop() { }
        public void PlayOneShot(AudioClip clip) { }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color;
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
    }

    public class Text : Component
    {
        public string text;
    }

    public class Button : Component
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.Rendering
{
    public static class SplashScreen
    {
        public static bool isFinished => true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static string Current;

        public static void LoadScene(string sceneName) { Host.Pending = sceneName; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            LoadScene(sceneName);
            return Host.PendingOperation = new AsyncOperation();
        }
    }
}
