// Stand-in for the Unity engine: it renders nothing and keeps what the scripts set.
// It holds only what the scripts in src/ call, plus PlayerLoop, which plays the engine's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        /// <summary>
        /// Any string is accepted here, while Unity throws when a tag that is not defined in the
        /// project is set.
        /// </summary>
        public string tag;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            PlayerLoop.objects.Add(this);
        }

        /// <summary>
        /// Only the flag changes: Unity also calls OnEnable or OnDisable and stops the object's
        /// coroutines, whereas here they pause and resume once the object is active again.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Awake waits here for the next PlayerLoop.Frame, while Unity calls it inside AddComponent
        /// when the object is active.
        /// </summary>
        Component AddComponent(Type type)
        {
            // As the editor does, a component that another requires is added first when it is missing.
            foreach(RequireComponent required in type.GetCustomAttributes<RequireComponent>(true))
            {
                if(!components.Any(required.type.IsInstanceOfType))
                {
                    AddComponent(required.type);
                }
            }
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// A tag that is not defined gives null here, while Unity throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => PlayerLoop.objects.FirstOrDefault(o => o.activeSelf && o.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>
        /// Returns nothing, while Unity returns a Coroutine.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => PlayerLoop.Step(this, routine);
        internal void Call(string method) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public class Transform : Component
    {
        float yaw;
        public Vector3 position;

        public Vector3 forward
        {
            get
            {
                double angle = yaw * Math.PI / 180;
                return new Vector3(Round(Math.Sin(angle)), 0, Round(Math.Cos(angle)));
            }
        }

        // Only turns about the vertical axis are kept.
        public void Rotate(float x, float y, float z) => yaw += y;

        // Rounds away the error of sin and cos, and adds 0 so that -0 prints as 0.
        static float Round(double value) => (float)Math.Round(value, 6) + 0f;
    }

    /// <summary>
    /// Frame moves the body by its velocity once per frame with no gravity or collisions, while
    /// Unity runs physics on a fixed timestep with gravity on by default.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public class Material : Object
    {
    }

    public class Renderer : Component
    {
        public Material[] materials = new Material[0];
    }

    public class MeshRenderer : Renderer
    {
    }

    public enum ProceduralProcessorUsage { One }

    public enum ProceduralLoadingBehavior { Generate, BakeAndDiscard }

    public class ProceduralMaterial : Material
    {
        public static bool isSupported = true;
        public static ProceduralProcessorUsage substanceProcessorUsage;
        public readonly Dictionary<string, object> inputs = new Dictionary<string, object>();
        int processingFrame = -1;
        public ProceduralLoadingBehavior loadingBehavior;
        public int rebuildCount;

        // A rebuild started in one frame is finished in the next.
        public bool isProcessing => processingFrame == PlayerLoop.frameCount;
        public void SetProceduralColor(string input, Color value) => inputs[input] = value;
        public void SetProceduralFloat(string input, float value) => inputs[input] = value;

        // Caching only speeds up the engine's rebuilds, and the stand-in has none to speed up.
        public void CacheProceduralProperty(string input, bool value)
        {
        }

        public void RebuildTextures()
        {
            rebuildCount++;
            processingFrame = PlayerLoop.frameCount;
        }

        public void RebuildTexturesImmediately() => rebuildCount++;
    }

    public class ReflectionProbe : Behaviour
    {
        public int renderCount;

        /// <summary>
        /// Only counts calls and returns nothing, while Unity renders the probe and returns a
        /// render ID.
        /// </summary>
        public void RenderProbe() => renderCount++;
    }

    public static class DynamicGI
    {
        public static bool synchronousMode;
        public static readonly Dictionary<Renderer, int> updateCounts = new Dictionary<Renderer, int>();
        public static readonly Dictionary<Renderer, Color> emissiveColors = new Dictionary<Renderer, Color>();

        public static void UpdateMaterials(Renderer renderer) => updateCounts[renderer] = updateCounts.GetValueOrDefault(renderer) + 1;
        public static void SetEmissive(Renderer renderer, Color color) => emissiveColors[renderer] = color;
    }

    /// <summary>
    /// Only these keys exist, and their numeric values differ from Unity's.
    /// </summary>
    public enum KeyCode
    {
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        LeftArrow, RightArrow
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => PlayerLoop.keys.Contains(key);
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max) => Math.Max(min, Math.Min(value, max));
        public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(value, max));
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

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
    }

    public struct Color
    {
        public float r, g, b, a;
        public static Color red => new Color(1, 0, 0);

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color Lerp(Color from, Color to, float t)
        {
            t = Mathf.Clamp(t, 0, 1);
            return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public struct Rect
    {
        /// <summary>
        /// The arguments are dropped, while Unity's Rect keeps them.
        /// </summary>
        public Rect(float x, float y, float width, float height)
        {
        }
    }

    public static class GUI
    {
        public static readonly List<string> labels = new List<string>();

        public static void Label(Rect position, string text) => labels.Add(text);
    }

    public static class Debug
    {
        public static void LogWarningFormat(string format, params object[] args) => Console.WriteLine("Warning: " + string.Format(format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => LogWarningFormat(format, args);
    }

    public enum RuntimePlatform { LinuxPlayer }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer, while Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
    }

    public class WaitForSeconds
    {
        public readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are dropped, while Unity's RangeAttribute keeps them as min and max.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type) => this.type = type;
    }

    // The engine's frame loop, played by the program that hosts the scripts.
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, float resumeAt)> routines = new List<(MonoBehaviour, IEnumerator, float)>();
        internal static KeyCode[] keys = new KeyCode[0];
        internal static int frameCount;
        public static float time { get; private set; }

        public static void Frame(float seconds, params KeyCode[] pressed)
        {
            time += seconds;
            frameCount++;
            keys = pressed;
            GameObject[] active = objects.Where(o => o.activeSelf).ToArray();
            foreach(GameObject o in active)
            {
                Rigidbody body = o.GetComponent<Rigidbody>();
                if(body != null)
                {
                    o.transform.position += body.velocity * seconds;
                }
            }

            MonoBehaviour[] scripts = active.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();
            foreach(MonoBehaviour script in scripts.Where(s => !s.awoken))
            {
                script.awoken = true;
                script.Call("Awake");
            }
            foreach(MonoBehaviour script in scripts.Where(s => s.enabled && !s.started))
            {
                script.started = true;
                script.Call("Start");
            }
            foreach(MonoBehaviour script in scripts.Where(s => s.enabled))
            {
                script.Call("Update");
            }
            // Coroutines go on while their script is disabled, as in the engine.
            foreach(var r in routines.ToArray())
            {
                if(r.owner.gameObject.activeSelf && time >= r.resumeAt)
                {
                    routines.Remove(r);
                    Step(r.owner, r.routine);
                }
            }
            GUI.labels.Clear();
            foreach(MonoBehaviour script in scripts.Where(s => s.enabled))
            {
                script.Call("OnGUI");
            }
        }

        internal static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            if(routine.MoveNext())
            {
                routines.Add((owner, routine, time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
            }
        }

        // Empties the scene and resets what the engine keeps, for tests.
        public static void Clear()
        {
            objects.Clear();
            routines.Clear();
            keys = new KeyCode[0];
            frameCount = 0;
            time = 0;
            DynamicGI.synchronousMode = false;
            DynamicGI.updateCounts.Clear();
            DynamicGI.emissiveColors.Clear();
            GUI.labels.Clear();
        }
    }
}
