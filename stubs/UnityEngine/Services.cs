// Stand-in for the Unity engine: time, saved preferences, input, screen, application, logging, audio, rendering
// placeholders, physics and immediate-mode GUI labels.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float smoothDeltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale = 1;
    }

    // Kept in memory; read from one plain file in the working directory at first use, written on Save and at quit.
    public static class PlayerPrefs
    {
        static readonly CultureInfo invariant = CultureInfo.InvariantCulture;
        static string file = "PlayerPrefs.txt";
        static Dictionary<string, object> stored;
        static Dictionary<string, object> values => stored ??= Load();
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;

        // A line a key: the key, its type and its value, split by tabs.
        static Dictionary<string, object> Load()
        {
            Dictionary<string, object> read = new Dictionary<string, object>();
            if (file != null && File.Exists(file))
                foreach (string[] line in File.ReadAllLines(file).Select(l => l.Split('\t', 3)))
                    read[line[0]] = line[1] == "int" ? int.Parse(line[2], invariant) : line[1] == "float" ? float.Parse(line[2], invariant) : line[2];
            return read;
        }

        public static void Save()
        {
            if (file != null)
                File.WriteAllLines(file, values.Select(kv => kv.Key + "\t" + (kv.Value is int ? "int" : kv.Value is float ? "float" : "string") + "\t" + Convert.ToString(kv.Value, invariant)));
        }

        // The tests start from empty preferences and keep them off the disk.
        internal static void Reset()
        {
            stored = new Dictionary<string, object>();
            file = null;
        }
    }

    // Axes and tilt come from the host, which sets them as a device's input would.
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 acceleration { get; set; }
        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        internal static void Reset()
        {
            axes.Clear();
            acceleration = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Stays at 1920 by 1080 unless code assigns other values, while Unity reports the real
        /// screen or window size.
        /// </summary>
        public static int width = 1920, height = 1080;
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer here, whatever machine runs it, while Unity reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate;
        public static event Action quitting;
        public static void Quit()
        {
            quitting?.Invoke();
            PlayerPrefs.Save();
        }
        /// <summary>
        /// Logs the address instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    public static class Handheld
    {
        /// <summary>
        /// Does nothing, while Unity vibrates the device on handhelds.
        /// </summary>
        public static void Vibrate() { }
    }

    public class AudioClip : Object { }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        /// <summary>
        /// Only logs the clip, so no sound plays, and Stop has no effect.
        /// </summary>
        public void Play() => Debug.Log(name + " plays " + clip);
        public void PlayOneShot(AudioClip oneShot) => Debug.Log(name + " plays " + oneShot);
        public void Stop() { }
    }

    public class Sprite : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
        /// <summary>
        /// Ignores the property name and always sets color, unlike Unity, which sets whichever
        /// shader property is named.
        /// </summary>
        public void SetColor(string propertyName, Color value) => color = value;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
    }

    public class Projector : Behaviour
    {
        public Material material;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class MeshRenderer : Renderer { }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    // A box the size of the object's scale, centred on it.
    public class Collider : Component
    {
        public bool enabled = true;
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class Collider2D : Behaviour
    {
        public Bounds bounds => new Bounds(new Vector3(transform.position.x, transform.position.y), new Vector3(transform.lossyScale.x, transform.lossyScale.y, 1));
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D collider, Vector2 relativeVelocity)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
        }
        public Collider2D collider { get; }
        public Transform transform => collider.transform;
        public Vector2 relativeVelocity { get; }
    }

    public static class Physics
    {
        // Tests the enabled colliders' boxes on the mask's layers; the nearest hit wins.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            foreach (Collider c in Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                Bounds b = c.bounds;
                float near = 0, far = maxDistance;
                bool missed = false;
                for (int i = 0; i < 3 && !missed; i++)
                {
                    float o = i == 0 ? ray.origin.x : i == 1 ? ray.origin.y : ray.origin.z;
                    float d = i == 0 ? ray.direction.x : i == 1 ? ray.direction.y : ray.direction.z;
                    float lo = i == 0 ? b.min.x : i == 1 ? b.min.y : b.min.z, hi = i == 0 ? b.max.x : i == 1 ? b.max.y : b.max.z;
                    if (Math.Abs(d) < 1e-6f)
                        missed = o < lo || o > hi;
                    else
                    {
                        float t1 = (lo - o) / d, t2 = (hi - o) / d;
                        near = Math.Max(near, Math.Min(t1, t2));
                        far = Math.Min(far, Math.Max(t1, t2));
                        missed = near > far;
                    }
                }
                if (!missed && near < hitInfo.distance)
                    hitInfo = new RaycastHit { collider = c, distance = near, point = ray.origin + ray.direction * near };
            }
            return hitInfo.collider;
        }
    }

    public enum TextAnchor { UpperLeft }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        /// <summary>
        /// Collects the text in EngineLoop.Labels and draws nothing, and position and style are
        /// ignored.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => EngineLoop.Labels.Add(text);
    }

    public class HideInInspector : Attribute { }

    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored, so AddComponent does not add the required component as Unity does.
        /// </summary>
        public RequireComponent(Type requiredComponent) { }
    }
}
