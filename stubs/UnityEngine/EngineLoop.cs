// Stand-in for the Unity engine: the frame loop (lifecycle, coroutines, Invoke, physics, destroy), Instantiate's
// copy and scene loading. EngineLoop.Step and EngineLoop.Reset are the only calls Unity has no name for: the host
// program and the tests run frames with them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
        internal static string pendingScene;
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        // What GUI.Label drew in the last frame, for the host to show.
        public static readonly List<string> Labels = new List<string>();

        // Runs one frame of the given length.
        public static void Step(float seconds)
        {
            Time.frameCount++;
            if (pendingScene != null)
                LoadPendingScene();
            Time.unscaledDeltaTime = seconds;
            // In this stub smoothDeltaTime equals deltaTime, with none of the smoothing across
            // frames that Unity applies.
            Time.deltaTime = Time.smoothDeltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;

            RunStarts();
            // In this stub FixedUpdate runs exactly once per frame, whatever the frame's length,
            // whereas Unity runs it zero or more times per frame at the fixed timestep.
            CallAll("FixedUpdate");
            MoveBodies();
            CallAll("Update");
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && co.startFrame < Time.frameCount && Time.time >= co.resumeAt)
                    Advance(co);
            coroutines.RemoveAll(c => c.done);
            foreach (var inv in invokes.Where(i => i.due <= Time.time).ToArray())
            {
                invokes.Remove(inv);
                if (inv.owner)
                    Call(inv.owner, inv.method);
            }
            CallAll("LateUpdate");
            Labels.Clear();
            CallAll("OnGUI");
            foreach (var d in destroys.Where(d => d.due <= Time.time).ToArray())
            {
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
        }

        // Clears the whole engine: every object, queue, setting and saved preference.
        public static void Reset()
        {
            foreach (GameObject go in objects.Where(o => !o.transform.parent).ToArray())
                DestroyNow(go);
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            touching.Clear();
            Labels.Clear();
            pendingScene = null;
            SceneManager.Reset();
            PlayerPrefs.Reset();
            Input.Reset();
            Time.time = Time.deltaTime = 0;
            Time.timeScale = 1;
            AudioListener.volume = 1;
        }

        static void RunStarts()
        {
            while (true)
            {
                MonoBehaviour[] due = Behaviours().Where(b => b.awoken && !b.started).ToArray();
                if (due.Length == 0)
                    return;
                foreach (MonoBehaviour b in due)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            objects.ToArray().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>().ToArray())
                .Where(b => b.enabled && !b.destroyed);

        static void CallAll(string name)
        {
            foreach (MonoBehaviour b in Behaviours().ToArray())
                if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
                    Call(b, name);
        }

        internal static MethodInfo Method(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out MethodInfo found))
                return found;
            for (Type t = type; found == null && t != null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
            return methods[(type, name, args)] = found;
        }

        internal static void Call(Component c, string name, params object[] args)
        {
            MethodInfo m = Method(c.GetType(), name, args.Length);
            if (m == null)
                return;
            try
            {
                m.Invoke(c, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                // As in Unity, a script's exception is logged and the frame goes on.
                Debug.LogError(e.InnerException);
            }
        }

        internal static void Advance(Coroutine co)
        {
            if (!co.owner || !co.owner.gameObject.activeInHierarchy || !co.routine.MoveNext())
            {
                co.done = true;
                return;
            }
            // In this stub only WaitForSeconds delays a coroutine; null, any other yield
            // instruction, or a yielded IEnumerator or Coroutine resumes it on the next frame,
            // whereas Unity waits for a nested coroutine to finish.
            co.resumeAt = co.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour b))
                return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.destroyed)
                Call(b, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool was)
        {
            if (go.activeInHierarchy != was)
                Propagate(go, !was);
        }

        static void Propagate(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (active)
                    Wake(c);
                else if (c is MonoBehaviour b && b.awoken)
                {
                    if (b.enabled)
                        Call(b, "OnDisable");
                    foreach (Coroutine co in coroutines.Where(co => co.owner == b))
                        co.done = true;
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    Propagate(child.gameObject, active);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (Component c in go.components.Where(c => !(c is Transform)).ToArray())
                    DestroyNow(c);
                go.transform.parent?.children.Remove(go.transform);
                go.transform.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour b && b.awoken)
                {
                    if (b.enabled && b.gameObject.activeInHierarchy)
                        Call(b, "OnDisable");
                    Call(b, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        // Instantiate: a deep copy of the original's hierarchy whose references inside it point at the copy.
        internal static GameObject Copy(GameObject original, Transform parent, Action<Transform> place)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> made = new List<Component>();
            GameObject root = CopyTree(original, map, made);
            root.name = original.name + "(Clone)";
            root.activeSelf = false;
            foreach (Component c in made.Where(c => !(c is Transform)))
            {
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(c, Remap(f.GetValue(c), map));
                if (c is MonoBehaviour b)
                    b.awoken = b.started = false;
            }
            if (parent)
                root.transform.SetParent(parent, false);
            place?.Invoke(root.transform);
            root.activeSelf = original.activeSelf;
            if (root.activeInHierarchy)
                Propagate(root, true);
            return root;
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<Component> made)
        {
            GameObject go = new GameObject(src.name) { tag = src.tag, layer = src.layer, activeSelf = src.activeSelf };
            go.components.Clear();
            map[src] = go;
            foreach (Component c in src.components)
            {
                Component copy = c.ShallowCopy();
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
                made.Add(copy);
                if (copy is Transform t)
                {
                    go.transform = t;
                    t.children = new List<Transform>();
                    t.parentTransform = null;
                }
            }
            foreach (Transform child in src.transform.children)
                CopyTree(child.gameObject, map, made).transform.SetParent(go.transform, false);
            return go;
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null)
                return null;
            if (map.TryGetValue(value, out object mapped))
                return mapped;
            Type type = value.GetType();
            if (value is Array array)
            {
                array = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++)
                    array.SetValue(Remap(array.GetValue(i), map), i);
                return array;
            }
            if (value is IList list && type.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object e in list)
                    copy.Add(Remap(e, map));
                return copy;
            }
            if (type.IsValueType && !type.IsPrimitive && !type.IsEnum && type.Namespace != "UnityEngine")
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(value, Remap(f.GetValue(value), map));
            // In this stub a plain class instance held in a field, outside arrays and generic
            // lists, stays shared between the original and the clone, whereas Unity gives the
            // clone its own copy of serializable class fields.
            return value;
        }

        // Each step a body moves by its velocity; 2D colliders that start touching get OnCollisionEnter2D.
        static void MoveBodies()
        {
            // In this stub bodies only drift by their velocity, with no gravity, drag or collision
            // response, whereas Unity applies gravity to bodies by default and separates colliding
            // ones.
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
                rb.transform.position += rb.velocity * Time.deltaTime;
            foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>())
                rb.transform.position += (Vector3)(rb.velocity * Time.deltaTime);
            Collider2D[] colliders = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToArray();
            foreach (Collider2D a in colliders)
                foreach (Collider2D b in colliders.Where(b => b.gameObject != a.gameObject))
                {
                    // In this stub only bounds overlap counts. Each ordered pair is tracked on its
                    // own and informs the first collider's object only when that object has a
                    // Rigidbody2D. No exit, stay or trigger messages are ever sent, unlike Unity.
                    if (!a.bounds.Intersects(b.bounds))
                        touching.Remove((a, b));
                    else if (touching.Add((a, b)) && a.GetComponent<Rigidbody2D>())
                    {
                        Rigidbody2D other = b.GetComponent<Rigidbody2D>();
                        Vector2 relative = (other ? other.velocity : Vector2.zero) - a.GetComponent<Rigidbody2D>().velocity;
                        a.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(b, relative), SendMessageOptions.DontRequireReceiver);
                    }
                }
        }

        internal static void LoadPendingScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in objects.Where(o => !o.transform.parent && !o.keep).ToArray())
                DestroyNow(go);
            SceneManager.Loaded(name);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        /// <summary>
        /// In this stub this returns every root object, including ones kept with DontDestroyOnLoad,
        /// whereas in Unity those sit in a separate scene and are not among the active scene's
        /// roots.
        /// </summary>
        public GameObject[] GetRootGameObjects() => EngineLoop.objects.Where(o => !o.transform.parent).ToArray();
    }

    public static class SceneManager
    {
        static Scene active;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        // Loads at the start of the next frame: the old scene's objects go, then sceneLoaded builds the new one.
        public static void LoadScene(string sceneName) => EngineLoop.pendingScene = sceneName;
        public static Scene GetActiveScene() => active;

        internal static void Loaded(string name)
        {
            active = new Scene { name = name };
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            sceneLoaded = null;
            active = new Scene();
        }
    }
}
