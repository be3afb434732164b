// Stand-in for the Unity engine, not Unity's code: the player loop (messages, Invoke, coroutines, Destroy),
// Instantiate, Time, Resources, PlayerPrefs, SceneManager, Debug, and the host entry that steps the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // The host's entry, not Unity API: what the engine's editor, player and build would otherwise do.
    public static class Host
    {
        public static readonly List<Exception> errors = new List<Exception>();
        public static readonly string[] layers = new string[32];
        static Host() => DefaultLayers();
        static void DefaultLayers()
        {
            Array.Clear(layers);
            layers[0] = "Default"; layers[1] = "TransparentFX"; layers[2] = "Ignore Raycast"; layers[4] = "Water"; layers[5] = "UI";
        }

        // Runs frames of the player loop, each deltaTime seconds long.
        public static void Step(int frames = 1, float deltaTime = 1 / 60f)
        {
            for (int i = 0; i < frames; i++) Engine.Frame(deltaTime);
        }
        public static void Run(float seconds, float deltaTime = 1 / 60f) => Step((int)Math.Round(seconds / deltaTime), deltaTime);

        // A prefab or other asset: outside the scene, it gets no messages and no Find call sees it.
        public static GameObject Asset(string name) => new GameObject(name, false);
        public static void AddResource(string folder, Object asset) => Resources.assets.Add((folder, asset));
        public static void AddScene(string name, Action build) => SceneManager.scenes[name] = build;

        // Clears the scene and the engine's own statics, for a new run.
        public static void Clear()
        {
            foreach (var root in Engine.roots) foreach (var o in root.Tree(true)) { o.destroyed = true; o.components.ForEach(c => c.destroyed = true); }
            Engine.roots.Clear(); Engine.invokes.Clear(); Engine.coroutines.Clear(); Engine.destroyQueue.Clear();
            Engine.time = Engine.fixedTime = 0; Engine.frameCount = 0; Engine.pendingScene = null;
            Resources.assets.Clear(); SceneManager.scenes.Clear(); SceneManager.active = "";
            PlayerPrefs.values.Clear(); Input.Clear(); Screen.width = 1920; Screen.height = 1080;
            errors.Clear(); Random.InitState(0); EventSystems.EventSystem.current = null;
            DefaultLayers();
        }
    }

    internal sealed class Invocation
    {
        public MonoBehaviour target;
        public string method;
        public double at;
        public float repeat;
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
        internal static double time, fixedTime;
        internal static float deltaTime = 1 / 60f;
        internal static int frameCount;
        internal static bool inFrame;
        internal static string pendingScene;
        const double Epsilon = 1e-6;

        internal static void Frame(float dt)
        {
            inFrame = true;
            time += dt;
            RunStarts();
            while (fixedTime + Time.fixedDeltaTime <= time + Epsilon)
            {
                fixedTime += Time.fixedDeltaTime;
                deltaTime = Time.fixedDeltaTime;
                foreach (var script in LiveScripts()) if (Runs(script)) Send(script, "FixedUpdate");
                // This step only adds velocity times fixedDeltaTime to each simulated body's
                // position. Unlike Unity's 2D physics step, it applies no gravity, drag or
                // collisions and does not change velocity.
                foreach (var body in Find<Rigidbody2D>(false)) if (body.simulated) body.position += body.velocity * Time.fixedDeltaTime;
                Resume(c => c.waiting is WaitForFixedUpdate);
            }
            deltaTime = dt;
            RunStarts();
            // Update is the only per-frame message after Start. This loop sends no LateUpdate,
            // which Unity calls after Update each frame.
            foreach (var script in LiveScripts()) if (Runs(script)) Send(script, "Update");
            foreach (var invocation in invokes.ToArray())
            {
                if (invocation.at > time + Epsilon || !invokes.Contains(invocation)) continue;
                if (invocation.repeat < 0) invokes.Remove(invocation);
                else invocation.at += invocation.repeat;
                if (invocation.target.destroyed) invokes.Remove(invocation);
                else Send(invocation.target, invocation.method);
            }
            Resume(c => c.waiting == null ? c.frame < frameCount : c.waiting is WaitForSeconds ? c.resumeAt <= time + Epsilon : c.waiting is Coroutine other && other.done);
            coroutines.RemoveAll(c => c.done);
            foreach (var system in Find<ParticleSystem>(false)) system.Simulate(dt);
            foreach (var renderer in Find<Renderer>(false))
                if (renderer.wasVisible != renderer.isVisible)
                {
                    renderer.wasVisible = !renderer.wasVisible;
                    renderer.gameObject.SendMessage(renderer.wasVisible ? "OnBecameVisible" : "OnBecameInvisible");
                }
            foreach (var entry in destroyQueue.Where(e => e.at <= time + Epsilon).ToArray())
            {
                destroyQueue.Remove(entry);
                DestroyNow(entry.obj);
            }
            Input.EndFrame();
            frameCount++;
            inFrame = false;
            if (pendingScene != null) LoadScene(pendingScene);
        }

        static bool Ready(MonoBehaviour script) => script.enabledFlag && script.gameObject.Live && !script.destroyed;
        static bool Runs(MonoBehaviour script) => script.started && Ready(script);
        static void RunStarts()
        {
            foreach (var script in LiveScripts())
                if (!script.started && Ready(script))
                {
                    script.started = true;
                    Send(script, "Start");
                }
        }
        static List<MonoBehaviour> LiveScripts() => Find<MonoBehaviour>(false).ToList();

        internal static IEnumerable<T> Find<T>(bool includeInactive) where T : class
            => roots.ToArray().Where(r => includeInactive || r.active).SelectMany(r => r.Tree(includeInactive)).SelectMany(o => o.components.OfType<T>());

        // Messages: found by name on the script or its base classes, whatever their access.
        static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, Func<MethodInfo, bool> fits)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == name && fits(m));
                if (found != null) return found;
            }
            return null;
        }
        internal static void Send(MonoBehaviour script, string name, params object[] args)
        {
            var key = (script.GetType(), name, args.Length == 0 ? null : args[0]?.GetType() ?? typeof(object));
            if (!methods.TryGetValue(key, out var method))
            {
                method = args.Length == 1 ? FindMethod(script.GetType(), name, m => m.GetParameters().Length == 1 && (args[0] == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(args[0]))) : null;
                methods[key] = method = method ?? FindMethod(script.GetType(), name, m => m.GetParameters().Length == 0);
            }
            if (method == null) return;
            try
            {
                var result = method.Invoke(script, method.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator routine) script.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }
        internal static void Report(Exception e)
        {
            Host.errors.Add(e);
            Console.Error.WriteLine("Error in a script: " + e);
        }

        // Activation: Awake once, then OnEnable, as an object first becomes active in the scene.
        internal static void LiveChanged(GameObject o, bool wasLive)
        {
            if (!wasLive && o.Live) Activate(o);
            else if (wasLive && !o.Live) Deactivate(o);
        }
        internal static void Activate(GameObject o)
        {
            foreach (var component in o.components.ToArray()) if (o.Live) Activate(component);
            foreach (Transform child in o.transform.children.ToArray())
                if (o.Live && child.gameObject.active) Activate(child.gameObject);
        }
        internal static void Activate(Component component)
        {
            if (!(component is MonoBehaviour script) || script.destroyed) return;
            if (!script.awoken)
            {
                script.awoken = true;
                Send(script, "Awake");
            }
            if (script.enabledFlag && script.gameObject.Live && !script.destroyed) Enable(script);
        }
        internal static void Enable(MonoBehaviour script)
        {
            if (script.enableSent) return;
            script.enableSent = true;
            Send(script, "OnEnable");
        }
        internal static void Disable(MonoBehaviour script)
        {
            if (!script.enableSent) return;
            script.enableSent = false;
            Send(script, "OnDisable");
        }
        static void Deactivate(GameObject o)
        {
            foreach (var component in o.components.ToArray())
            {
                if (component is Renderer renderer) renderer.wasVisible = false;
                if (!(component is MonoBehaviour script)) continue;
                Disable(script);
                StopCoroutines(script);
            }
            foreach (Transform child in o.transform.children.ToArray()) if (child.gameObject.active) Deactivate(child.gameObject);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeat)
            => invokes.Add(new Invocation { target = target, method = method, at = time + delay, repeat = repeat });

        // Coroutines: run at once to their first yield, then resumed by the loop; stopped with their object.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Report(new InvalidOperationException($"Coroutine couldn't be started because the game object '{owner.name}' is inactive"));
                return null;
            }
            var coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines) if (c.owner == owner) c.done = true;
        }
        static void Resume(Func<Coroutine, bool> due)
        {
            foreach (var c in coroutines.ToArray()) if (!c.done && due(c)) Advance(c);
        }
        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); c.done = true; return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                if (top.Current is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.waiting = top.Current;
                c.frame = frameCount;
                if (top.Current is WaitForSeconds wait) c.resumeAt = time + wait.seconds;
                return;
            }
        }

        // Destroy: at the end of the frame, or later by t seconds.
        internal static void Destroy(Object obj, float t)
        {
            if (obj != null) destroyQueue.Add((obj, time + t));
        }
        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is Component component && !(obj is Transform))
            {
                if (component is MonoBehaviour script)
                {
                    if (component.gameObject.Live) Disable(script);
                    if (script.awoken) Send(script, "OnDestroy");
                    StopCoroutines(script);
                }
                component.gameObject.components.Remove(component);
                component.destroyed = true;
                return;
            }
            // A Transform passed here destroys its whole GameObject. Unity refuses to destroy a
            // Transform component and logs an error instead.
            var o = obj as GameObject ?? (obj as Transform)?.gameObject;
            if (o == null) { obj.destroyed = true; return; }
            if (o.Live) Deactivate(o);
            foreach (var part in o.Tree(true).ToArray())
                foreach (var script in part.components.OfType<MonoBehaviour>().ToArray())
                    if (script.awoken) Send(script, "OnDestroy");
            if (o.transform.parentTransform != null) o.transform.parentTransform.children.Remove(o.transform);
            else roots.Remove(o);
            foreach (var part in o.Tree(true).ToArray())
            {
                part.destroyed = true;
                foreach (var c in part.components)
                {
                    c.destroyed = true;
                    if (c is MonoBehaviour script) StopCoroutines(script);
                }
            }
        }

        // Instantiate: copies the object with its children and components, pointing references into the copy.
        internal static T Instantiate<T>(T original, Transform parent, (Vector3 position, Quaternion rotation)? place) where T : Object
        {
            // Only GameObjects and components are copied here. Unity's Instantiate also clones
            // other objects, such as ScriptableObjects.
            var source = original as GameObject ?? (original as Component)?.gameObject
                ?? throw new NotSupportedException("Instantiate copies GameObjects and components");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = CopyTree(source, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from && !(from is Transform)) Serializer.CopyFields(from, pair.Value, map);
            copy.name = source.name + "(Clone)";
            copy.transform.parentTransform = parent;
            if (place != null)
            {
                copy.transform.position = place.Value.position;
                copy.transform.rotation = place.Value.rotation;
            }
            copy.asset = false;
            if (parent == null) roots.Add(copy);
            else parent.children.Add(copy.transform);
            // Awake and OnEnable come once the copy stands in place, as in Unity.
            if (copy.Live) Activate(copy);
            return (T)map[original];
        }
        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, false) { tag = source.tag, layer = source.layer, active = source.active };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (var component in source.components.Where(c => !(c is Transform)))
            {
                var made = (Component)Activator.CreateInstance(component.GetType(), true);
                made.gameObject = copy;
                if (made is Behaviour b) b.enabledFlag = ((Behaviour)component).enabledFlag;
                copy.components.Add(made);
                map[component] = made;
            }
            foreach (Transform child in source.transform.children)
            {
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        internal static void LoadScene(string name)
        {
            pendingScene = null;
            foreach (var root in roots.ToArray()) DestroyNow(root);
            SceneManager.active = name;
            // A name the host never registered throws KeyNotFoundException here, after every root
            // has already been destroyed. Unity instead logs an error and keeps the current scene.
            SceneManager.scenes[name]();
        }
    }

    // What Unity's serializer would give a script: inspector fields never null, and copies on Instantiate.
    internal static class Serializer
    {
        static bool Engine(Type t) => t.Assembly == typeof(Object).Assembly;
        static bool SerializableClass(Type t) => t.IsClass && (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t != typeof(string);
        static IEnumerable<FieldInfo> Fields(Type type, bool engineRules)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (engineRules || f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        yield return f;
        }

        internal static void Init(object target, int depth = 0)
        {
            if (Engine(target.GetType()) || depth > 7) return;
            foreach (var f in Fields(target.GetType(), false))
            {
                var value = f.GetValue(target);
                var type = f.FieldType;
                if (type == typeof(string) && value == null) f.SetValue(target, "");
                else if (type.IsArray && value == null) f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && value == null) f.SetValue(target, Activator.CreateInstance(type));
                else if (SerializableClass(type) && value == null) f.SetValue(target, value = Activator.CreateInstance(type, true));
                var element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : null;
                if (value is IList list && element != null && SerializableClass(element))
                {
                    for (int i = 0; i < list.Count; i++) list[i] = list[i] ?? Activator.CreateInstance(element, true);
                    foreach (var item in list) Init(item, depth + 1);
                }
                else if (value != null && SerializableClass(type)) Init(value, depth + 1);
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in Fields(from.GetType(), Engine(from.GetType()))) f.SetValue(to, Copy(f.GetValue(from), map));
        }
        static object Copy(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var type = value.GetType();
            if (type.IsValueType || value is string) return value;
            // Delegates are copied with their targets moved into the clone. Unity does not
            // serialize plain delegate fields, so its clones carry no such listeners over.
            if (value is Delegate d)
                return Delegate.Combine(d.GetInvocationList().Select(call => call.Target is Object target && map.TryGetValue(target, out var to)
                    ? Delegate.CreateDelegate(call.GetType(), to, call.Method) : call).ToArray());
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) copy.Add(Copy(item, map));
                return copy;
            }
            if (!SerializableClass(type)) return value;
            var made = Activator.CreateInstance(type, true);
            CopyFields(value, made, map);
            return made;
        }
    }

    public static class Time
    {
        public static float time => (float)Engine.time;
        public static float deltaTime => Engine.deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public static class Debug
    {
        // The editor's console is not rebuilt: logs are dropped.
        public static void Log(object message) { }
    }

    public static class Resources
    {
        internal static readonly List<(string folder, Object asset)> assets = new List<(string, Object)>();
        public static Object[] LoadAll(string path, Type type)
            => assets.Where(a => (path == "" || a.folder == path || a.folder.StartsWith(path + "/")) && type.IsInstanceOfType(a.asset)).Select(a => a.asset).ToArray();
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string active = "";
        public static Scene GetActiveScene() => new Scene { name = active };
        // Rebuilds the scene the host registered by that name: at once outside a frame, else at the frame's end.
        public static void LoadScene(string sceneName)
        {
            if (Engine.inFrame) Engine.pendingScene = sceneName;
            else Engine.LoadScene(sceneName);
        }
    }
}
