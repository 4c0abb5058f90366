// Stand-in for the game engine's core (UnityEngine), which can't be had here: objects and components,
// transforms, messages sent by reflection, fixed frames with scaled and real time, coroutines and
// invokes. Plain, but it really runs the scripts; the start program drives it through Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine {

public class Object {
    internal bool destroyed;
    public string name;

    public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
    public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!a && !b);
    public static bool operator !=(Object a, Object b) => !(a == b);

    /// <summary>
    /// Unlike Unity, the children are not copied, each component is a shallow copy whose reference
    /// fields still point where the original's did, and Awake waits for the host's next Begin
    /// instead of running during the call.
    /// </summary>
    public static GameObject Instantiate(GameObject original, Transform parent = null) {
        var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer, activeSelf = original.activeSelf };
        copy.transform = (Transform)original.transform.MemberwiseClone();
        copy.transform.gameObject = copy;
        copy.transform.parentTransform = null;
        copy.transform.children = new List<Transform>();
        copy.transform.SetParent(parent, false);
        foreach (Component c in original.components) {
            var component = (Component)c.MemberwiseClone();
            component.gameObject = copy;
            copy.components.Add(component);
        }
        return copy;
    }

    /// <summary>
    /// The object goes at once, whereas Unity waits until the end of the frame.
    /// </summary>
    public static void Destroy(Object obj) {
        if (!obj) {
            return;
        }
        obj.destroyed = true;
        if (obj is GameObject g) {
            foreach (Transform child in g.transform.children.ToList()) {
                Destroy(child.gameObject);
            }
            g.transform.parentTransform?.children.Remove(g.transform);
            g.components.ForEach(c => c.destroyed = true);
            GameObject.scene.Remove(g);
        } else {
            ((Component)obj).gameObject.components.Remove((Component)obj);
        }
    }

    public static void DontDestroyOnLoad(Object target) {
        (target is Component c ? c.gameObject : (GameObject)target).keep = true;
    }

    public static T FindObjectOfType<T>() where T : Component {
        return GameObject.ActiveComponents<T>().FirstOrDefault();
    }
}

public class GameObject : Object {
    internal static List<GameObject> scene = new List<GameObject>();
    internal List<Component> components = new List<Component>();
    internal bool keep;
    public string tag = "Untagged";
    public int layer;
    public bool activeSelf { get; internal set; } = true;
    public Transform transform { get; internal set; }

    // A prefab is kept out of the scene until it is instantiated.
    public GameObject(string name = "New Game Object", bool prefab = false) {
        this.name = name;
        transform = new Transform { gameObject = this };
        if (!prefab) {
            scene.Add(this);
        }
    }

    // The components of type T on the objects that are active in the scene, as a snapshot.
    internal static List<T> ActiveComponents<T>() {
        return scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();
    }

    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    /// <summary>
    /// Only the flag changes. Unlike Unity, no OnEnable or OnDisable is sent, and the Awake of a
    /// first activation waits for the host's next Begin.
    /// </summary>
    public void SetActive(bool value) {
        activeSelf = value;
    }

    public T GetComponent<T>() where T : Component {
        return components.OfType<T>().FirstOrDefault();
    }

    // Adding a RectTransform replaces the Transform, as for UI objects.
    public T AddComponent<T>() where T : Component, new() {
        var component = new T { gameObject = this };
        if (component is Transform t) {
            transform = t;
        } else {
            components.Add(component);
        }
        return component;
    }
}

public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() where T : Component {
        return gameObject.GetComponent<T>();
    }
}

public class Behaviour : Component {
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour {
    internal bool awoken, started;

    public static void print(object message) {
        Debug.Log(message);
    }

    public void StartCoroutine(IEnumerator routine) {
        Host.StartCoroutine(this, routine);
    }

    public void InvokeRepeating(string methodName, float time, float repeatRate) {
        Host.invokes.Add(new Host.Invoke { owner = this, method = methodName, next = Time.time + time, rate = repeatRate });
    }

    public void CancelInvoke(string methodName) {
        Host.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
    }
}

public class Transform : Component {
    internal Transform parentTransform;
    internal List<Transform> children = new List<Transform>();
    public Vector3 localPosition;
    public Vector3 localScale = Vector3.one;

    /// <summary>
    /// Unlike Unity, the parent's rotation and scale are ignored, and a position is just the sum of
    /// the local positions up the chain.
    /// </summary>
    public Vector3 position {
        get => parent == null ? localPosition : parent.position + localPosition;
        set => localPosition = parent == null ? value : value - parent.position;
    }

    public Transform parent {
        get => parentTransform;
        set => SetParent(value, true);
    }

    public void SetParent(Transform newParent, bool worldPositionStays) {
        Vector3 world = position;
        parentTransform?.children.Remove(this);
        parentTransform = newParent;
        newParent?.children.Add(this);
        if (worldPositionStays) {
            position = world;
        }
    }

    public void SetAsFirstSibling() {
        parent.children.Remove(this);
        parent.children.Insert(0, this);
    }
}

public class RectTransform : Transform {
    public Rect rect;
}

public struct Rect {
    public float width;
}

public struct Vector2 {
    public float x, y;

    public Vector2(float x, float y) {
        this.x = x;
        this.y = y;
    }

    public static Vector2 zero => new Vector2(0, 0);
    public static Vector2 one => new Vector2(1, 1);
    public static Vector2 right => new Vector2(1, 0);
    public static Vector2 down => new Vector2(0, -1);

    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
}

public struct Vector3 {
    public float x, y, z;

    public Vector3(float x, float y, float z = 0) {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 left => new Vector3(-1, 0);
    public static Vector3 down => new Vector3(0, -1);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
}

public struct Bounds {
    public Vector3 size;
}

public static class Mathf {
    public static float Floor(float f) => (float)Math.Floor(f);
}

public static class Random {
    static System.Random generator = new System.Random();

    public static int Range(int minInclusive, int maxExclusive) => generator.Next(minInclusive, maxExclusive);
    public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);
}

public static class Time {
    public static float timeScale = 1;
    /// <summary>
    /// Every frame is a fixed 1/60 second scaled by timeScale, whereas Unity measures the real
    /// frame time.
    /// </summary>
    public static float deltaTime => Host.Step * timeScale;
    public static float time { get; internal set; }
    public static float timeSinceLevelLoad { get; internal set; }
    public static float unscaledTime { get; internal set; }
}

public static class Debug {
    public static void Log(object message) => Console.Error.WriteLine(message);
    public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
    public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
}

public static class Application {
    static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");

    public static string persistentDataPath {
        get => Directory.CreateDirectory(dataPath).FullName;
        set => dataPath = value;
    }

    public static void Quit() {
        Host.quit = true;
    }
}

public static class JsonUtility {
    static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

    public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
    public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
}

public class HeaderAttribute : Attribute {
    public HeaderAttribute(string header) { }
}

public class RangeAttribute : Attribute {
    public RangeAttribute(float min, float max) { }
}

public class HideInInspector : Attribute { }

public class RequireComponent : Attribute {
    public RequireComponent(Type type) { }
}

public class Camera : Behaviour {
    public float orthographicSize = 5;
    /// <summary>
    /// The aspect is fixed at 16:9, unlike Unity, where it follows the screen.
    /// </summary>
    public float aspect = 16 / 9f;
}

public class AudioSource : Behaviour {
    public float pitch = 1;
    public bool loop;
    public bool isPlaying { get; private set; }

    /// <summary>
    /// Only isPlaying changes: no sound plays, and pitch and loop have no effect.
    /// </summary>
    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;
}

public class Animator : Behaviour {
    public float speed = 1;
    internal Dictionary<string, bool> parameters = new Dictionary<string, bool>();

    public void SetBool(string name, bool value) => parameters[name] = value;
    /// <summary>
    /// Nothing animates, and a trigger set here stays true, whereas Unity resets it once a
    /// transition uses it.
    /// </summary>
    public void SetTrigger(string name) => parameters[name] = true;
}

public class SpriteRenderer : Behaviour {
    public Vector2 size = Vector2.one;
    public Bounds bounds => new Bounds { size = size };
}

public class WaitForSeconds {
    internal float until;
    internal virtual bool done => Time.time >= until;

    public WaitForSeconds(float seconds) {
        until = Time.time + seconds;
    }
}

public class WaitForSecondsRealtime : WaitForSeconds {
    internal override bool done => Time.unscaledTime >= until;

    public WaitForSecondsRealtime(float seconds) : base(0) {
        until = Time.unscaledTime + seconds;
    }
}

// The engine's loop, driven by the start program: one call of Frame is one fixed frame.
public static class Host {
    public const float Step = 1 / 60f;
    public static bool quit;
    static List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
    internal static List<Invoke> invokes = new List<Invoke>();

    internal class Invoke {
        public MonoBehaviour owner;
        public string method;
        public float next, rate;
    }

    // Ends every object, routine and scene, as a fresh start of the program.
    public static void Reset() {
        GameObject.scene.ToList().ForEach(Object.Destroy);
        coroutines.Clear();
        invokes.Clear();
        SceneManager.Clear();
        Time.time = Time.timeSinceLevelLoad = Time.unscaledTime = 0;
        Time.timeScale = 1;
        quit = false;
    }

    public static void Frame() {
        SceneManager.LoadPending();
        Time.time += Time.deltaTime;
        Time.timeSinceLevelLoad += Time.deltaTime;
        Time.unscaledTime += Step;
        Begin();
        // Physics runs once per frame before Update, whereas Unity runs it on its own fixed 0.02
        // second step.
        Physics2D.Simulate(Time.deltaTime);
        foreach (MonoBehaviour b in Running(true)) {
            if (Alive(b)) {
                Send(b, "Update");
            }
        }
        invokes.RemoveAll(i => !i.owner);
        foreach (Invoke i in invokes.ToList()) {
            if (Time.time >= i.next && i.owner) {
                i.next += i.rate;
                Send(i.owner, i.method);
            }
        }
        foreach (var c in coroutines.ToList()) {
            if (!Alive(c.owner) || !(c.routine.Current is WaitForSeconds wait) || wait.done) {
                coroutines.Remove(c);
                if (Alive(c.owner)) {
                    StartCoroutine(c.owner, c.routine);
                }
            }
        }
        Begin();
    }

    // Wakes the behaviours that are new or first active, then starts the enabled ones.
    static void Begin() {
        foreach (MonoBehaviour b in Running(false)) {
            if (!b.awoken && Alive(b)) {
                b.awoken = true;
                Send(b, "Awake");
            }
        }
        foreach (MonoBehaviour b in Running(true)) {
            if (!b.started && Alive(b)) {
                b.started = true;
                Send(b, "Start");
            }
        }
    }

    static List<MonoBehaviour> Running(bool enabledOnly) {
        return GameObject.ActiveComponents<MonoBehaviour>().Where(b => b.enabled || !enabledOnly).ToList();
    }

    static bool Alive(Behaviour b) => b && b.gameObject.activeInHierarchy;

    // Runs the routine to its next yield and keeps it while it has one.
    internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
        bool more = false;
        Safe(() => more = routine.MoveNext());
        if (more) {
            coroutines.Add((owner, routine));
        }
    }

    // Calls the named method, private ones too, if the behaviour has it.
    internal static void Send(MonoBehaviour b, string message, params object[] args) {
        MethodInfo method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        Safe(() => method?.Invoke(b, args.Length == 0 ? null : args));
    }

    // An exception thrown in a script is logged and the frame goes on, as in the engine.
    public static void Safe(Action action) {
        try {
            action();
        } catch (Exception e) {
            Debug.LogError(e.InnerException ?? e);
        }
    }
}
}
