// Stand-in for the Unity engine (UnityEngine), which can't be had here: only the members this
// project calls, and a frame loop (Engine) that the host drives in place of the Unity player.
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
        internal bool destroyed;
        public string name { get; set; }

        // A destroyed object counts as null, as in Unity.
        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            return ReferenceEquals(a, b) || (!a && !b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        // Clones a GameObject with its children and components under parent.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)(Object)(original as GameObject).Copy(parent, original.name + "(Clone)");
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            // Only a GameObject can be destroyed here; a component fails the cast. Unity also
            // destroys a single component.
            Engine.doomed.Add((GameObject)obj);
        }

        /// <summary>
        /// This does nothing here, and Engine.Reset kills every object. Unity keeps such an object
        /// alive through a scene load.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public sealed class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        private List<Component> components = new List<Component>();

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;

        // The first Transform type among components (a RectTransform) replaces the plain Transform.
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            all.Add(this);
            Type transformType = components.FirstOrDefault(typeof(Transform).IsAssignableFrom) ?? typeof(Transform);
            foreach (Type type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)).Prepend(transformType))
            {
                Add((Component)Activator.CreateInstance(type));
            }
        }

        public void SetActive(bool value)
        {
            // This only sets the flag. Unlike Unity, there are no OnEnable or OnDisable calls, and
            // an inactive object's behaviours still get Start and keep their coroutines.
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Add((Component)Activator.CreateInstance(typeof(T)));
        }

        // The engine calls Awake as the component is added, and Start before its first frame.
        private Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is Transform t)
            {
                transform = t;
            }
            if (component is MonoBehaviour behaviour)
            {
                Engine.Call(behaviour, "Awake");
                Engine.starting.Add(behaviour);
            }
            return component;
        }

        internal GameObject Copy(Transform parent, string cloneName)
        {
            GameObject clone = (GameObject)MemberwiseClone();
            clone.name = cloneName;
            clone.components = new List<Component>();
            all.Add(clone);
            foreach (Component component in components)
            {
                clone.Add(component.Clone());
            }
            clone.transform.SetParent(parent);
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.Copy(clone.transform, child.gameObject.name);
            }
            return clone;
        }

        internal void Kill()
        {
            transform.SetParent(null);
            MarkDestroyed();
        }

        private void MarkDestroyed()
        {
            destroyed = true;
            all.Remove(this);
            components.ForEach(c => c.destroyed = true);
            transform.children.ForEach(c => c.gameObject.MarkDestroyed());
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        // Field values are copied; each clone gets its own UnityEvents, without runtime listeners.
        internal virtual Component Clone()
        {
            Component clone = (Component)MemberwiseClone();
            foreach (FieldInfo field in GetType().GetFields())
            {
                if (field.FieldType == typeof(Events.UnityEvent))
                {
                    field.SetValue(clone, new Events.UnityEvent());
                }
            }
            return clone;
        }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        private Transform parent;
        public Vector3 localPosition;

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent)
        {
            // localPosition is left unchanged. Unity's one-argument SetParent keeps the world
            // position instead, which can change localPosition.
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        internal override Component Clone()
        {
            Transform clone = (Transform)base.Clone();
            clone.children = new List<Transform>();
            clone.parent = null;
            return clone;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin;
        public Vector2 anchorMax;
    }

    public class MonoBehaviour : Component
    {
        // Runs up to the first yield at once; the frame loop resumes it.
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Resume(this, routine);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Stand-in only: the Unity player's frame loop, driven by the host. Each frame lasts a fixed
    /// 1/60 s, never the wall clock, so every run repeats.
    /// </summary>
    public static class Engine
    {
        private const float deltaTime = 1f / 60;
        private static double time;
        internal static List<MonoBehaviour> starting = new List<MonoBehaviour>();
        internal static List<GameObject> doomed = new List<GameObject>();
        private static List<(MonoBehaviour owner, IEnumerator routine, double wakeAt)> routines = new List<(MonoBehaviour, IEnumerator, double)>();

        internal static void Call(MonoBehaviour behaviour, string method)
        {
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                // Any yielded value other than WaitForSeconds, including a nested IEnumerator,
                // just waits one frame. Unity would run a nested routine to its end first.
                routines.Add((owner, routine, time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
            }
        }

        // One frame: pending Start calls, tweens, coroutines whose wait is over, then the destroys.
        public static void Frame()
        {
            time += deltaTime;
            while (starting.Count > 0)
            {
                MonoBehaviour behaviour = starting[0];
                starting.RemoveAt(0);
                if (behaviour)
                {
                    Call(behaviour, "Start");
                }
            }
            DG.Tweening.Tweener.UpdateAll(deltaTime);
            var due = routines.Where(r => !r.owner || time >= r.wakeAt).ToList();
            routines.RemoveAll(due.Contains);
            foreach (var r in due.Where(r => r.owner))
            {
                Resume(r.owner, r.routine);
            }
            foreach (GameObject obj in doomed.ToArray())
            {
                obj.Kill();
            }
            doomed.Clear();
        }

        public static void RunUntilIdle()
        {
            do
            {
                Frame();
            }
            while (starting.Count + routines.Count + doomed.Count + DG.Tweening.Tweener.active.Count > 0);
        }

        // Destroys every object and drops all pending work, as a new scene would.
        public static void Reset()
        {
            GameObject.all.ToList().ForEach(obj => obj.Kill());
            starting.Clear();
            routines.Clear();
            doomed.Clear();
            DG.Tweening.Tweener.active.Clear();
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color blue => new Color(0, 0, 1);
        public static Color green => new Color(0, 1, 0);
        public static Color yellow => new Color(1, 0.92f, 0.016f);
        public static Color red => new Color(1, 0, 0);
        public static Color white => new Color(1, 1, 1);

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        public static void InitState(int seed)
        {
            random = new System.Random(seed);
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            return random.Next(minInclusive, maxExclusive);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class Application
    {
        /// <summary>
        /// The value is only stored; the frame loop keeps its fixed 1/60 s step.
        /// </summary>
        public static int targetFrameRate { get; set; }
    }

    public class Camera : Component
    {
        /// <summary>
        /// This takes the first live camera of any kind. Unity's Camera.main wants an enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => GameObject.all.Select(obj => obj.GetComponent<Camera>()).FirstOrDefault(camera => camera);
    }

    // Sound and animation are not played here: each call prints what would play.
    public class AudioSource : Component
    {
        /// <summary>
        /// isPlaying stays true until Stop is called, and no clip is needed. In Unity it also ends
        /// when a non-looping clip finishes.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Debug.Log(gameObject.name + ": AudioSource.Play");
        }

        public void Stop()
        {
            isPlaying = false;
            Debug.Log(gameObject.name + ": AudioSource.Stop");
        }
    }

    public class Animation : Component
    {
        public void Play()
        {
            Debug.Log(gameObject.name + ": Animation.Play");
        }
    }

    public class ParticleSystem : Component
    {
        public void Play()
        {
        }
    }

    /// <summary>
    /// Kept in a JSON file, so saved values survive a restart of the program.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityStandIn", "PlayerPrefs.json");
        private static Dictionary<string, string> values;

        // Stand-in only: where the values are kept; setting it reads them anew from there.
        public static string FilePath
        {
            get { return filePath; }
            set { filePath = value; values = null; }
        }

        private static Dictionary<string, string> Values => values ??= File.Exists(filePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(filePath))
            : new Dictionary<string, string>();

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            return Values.TryGetValue(key, out string value) && int.TryParse(value, out int result) ? result : 0;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString();
        }

        public static string GetString(string key)
        {
            return Values.TryGetValue(key, out string value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? "";
        }

        /// <summary>
        /// Values reach the file only through Save. Unity also writes them on a normal quit.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            File.WriteAllText(filePath, JsonSerializer.Serialize(Values));
        }
    }
}
