// Stand-in for the Unity engine (not the real engine): objects, components, the frame loop,
// coroutines, Invoke, Instantiate, Destroy and scene loading, with only the members the game's
// scripts and its start call, following Unity's order of calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        /// <summary>
        /// This compares references only, so a destroyed object's Equals(null) is false here.
        /// Unity's Equals treats a destroyed object as equal to null, as its == does.
        /// </summary>
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        /// <summary>Copies the object's tree with its components, points references inside the tree
        /// at the copies, and wakes the copy when it is active.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
            {
                for (Type t = pair.Key.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Every public or SerializeField field is copied by reflection, including
                        // readonly fields and types such as Dictionary that Unity does not
                        // serialize. In Unity, the clone keeps its own initial values for those
                        // fields.
                        if ((f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute))) || f.IsDefined(typeof(SerializeField)))
                            f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
                    }
                }
            }
            copy.transform.parent = parent;
            if (copy.activeInHierarchy) Engine.Activate(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            // The copy keeps the source's name, whereas Unity names the instantiated root with
            // "(Clone)" appended.
            var copy = new GameObject(source.name) { active = source.active };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.position = source.transform.position;
            foreach (Component c in source.components.Skip(1))
            {
                var clone = (Component)Activator.CreateInstance(c.GetType());
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform)
                CloneTree(child.gameObject, map).transform.parent = copy.transform;
            return copy;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case UnityEvent e:
                    return e.Copy(d => d.Target is Object target && map.TryGetValue(target, out Object t)
                        ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), t, d.Method) : d);
                case Array a:
                    var array = (Array)a.Clone();
                    for (int i = 0; i < array.Length; i++) array.SetValue(Remap(array.GetValue(i), map), i);
                    return array;
                case IList l when value.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in l) list.Add(Remap(item, map));
                    return list;
                // A plain serializable class, or any other reference that is not an Object, array
                // or generic list, ends up shared by the original and the copy. Unity's
                // serialization gives the clone its own instance of serializable class fields.
                default:
                    return value;
            }
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj) Engine.toDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Transform t = (target as GameObject ?? (target as Component).gameObject).transform;
            while (t.parent != null) t = t.parent;
            t.gameObject.kept = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, kept;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (was && !activeInHierarchy) Engine.Deactivate(this);
            else if (!was && activeInHierarchy) Engine.Activate(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds the components it requires first; wakes it at once on an active object.</summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>())
                if (GetComponent(r.type) == null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy && !Engine.loading && c is MonoBehaviour b) Engine.Wake(b);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        Transform _parent;
        readonly List<Transform> children = new List<Transform>();
        /// <summary>
        /// This is a plain field, so moving a parent does not move its children and reparenting
        /// does not change it, unlike Unity's world-space position.
        /// </summary>
        public Vector3 position;

        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, so setting it calls neither OnEnable nor OnDisable, unlike
        /// Unity's enabled property. Its value is only checked later, when Start, Update,
        /// LateUpdate, OnEnable and OnDisable are about to be called.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);

        public Coroutine StartCoroutine(string methodName) =>
            Engine.StartCoroutine(this, (IEnumerator)Engine.Method(GetType(), methodName).Invoke(this, null), methodName);

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in coroutines.Where(c => c.name == methodName).ToList()) c.Stop();
        }

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string name;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal float since;
        internal int frame;
        internal bool done;

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>The stand-in's player loop, driven by the start and the tests. Everything runs on one
    /// thread; task continuations made during a frame run at the start of a later frame.</summary>
    public static class Engine
    {
        public const float FrameTime = 0.05f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static bool loading;
        internal static string sceneToLoad;
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        public static readonly MainLoopScheduler MainLoop = new MainLoopScheduler();
        /// <summary>What the game did that a player would see or hear outside its own screens.</summary>
        public static readonly List<string> Said = new List<string>();
        public static int FrameCount { get; private set; }
        public static bool QuitRequested { get; internal set; }
        /// <summary>Runs at the start of each frame, for the other stand-ins.</summary>
        public static event Action FrameStarted;
        /// <summary>Runs when the game is reset, for the other stand-ins.</summary>
        public static event Action Resetting;

        public static IEnumerable<GameObject> Roots => objects.Where(o => o.transform.parent == null).ToList();

        /// <summary>Runs the action on the main loop, as a script would run.</summary>
        public static void Run(Action action)
        {
            var task = new Task(action);
            task.RunSynchronously(MainLoop);
            if (task.Exception != null) Debug.LogError(task.Exception.InnerException);
        }

        /// <summary>Loads a scene at once, outside a frame (the start's first scene).</summary>
        public static void Load(string scene)
        {
            SceneManagement.SceneManager.LoadScene(scene);
            Run(EndOfFrame);
        }

        public static void Frame()
        {
            Run(() =>
            {
                FrameStarted?.Invoke();
                MainLoop.RunQueued();
                Input.BeginFrame();
                foreach (MonoBehaviour b in Behaviours().ToList())
                {
                    if (b.started || !Live(b)) continue;
                    b.started = true;
                    Call(b, "Start");
                }
                foreach (MonoBehaviour b in Behaviours().ToList()) if (Live(b)) Call(b, "Update");
                foreach (Coroutine c in routines.ToList()) if (!c.done && Ready(c)) Step(c);
                routines.RemoveAll(c => c.done);
                foreach (var i in invokes.Where(i => i.time <= Time.time).ToList())
                {
                    invokes.Remove(i);
                    if (i.target) Call(i.target, i.method);
                }
                foreach (MonoBehaviour b in Behaviours().ToList()) if (Live(b)) Call(b, "LateUpdate");
                EndOfFrame();
                Input.EndFrame();
            });
            Time.time += FrameTime;
            FrameCount++;
        }

        /// <summary>Runs frames until the given game time has passed.</summary>
        public static void Wait(float seconds)
        {
            float end = Time.time + seconds - FrameTime / 2;
            do Frame(); while (Time.time < end);
        }

        /// <summary>Ends the running game: every object goes, as when the app is closed.</summary>
        public static void Reset()
        {
            Run(() =>
            {
                foreach (GameObject root in Roots) DestroyNow(root);
                toDestroy.Clear();
            });
            objects.Clear();
            routines.Clear();
            invokes.Clear();
            sceneToLoad = null;
            Said.Clear();
            QuitRequested = false;
            MainLoop.Clear();
            Input.Clear();
            PlayerPrefs.prefs = null;
            Resetting?.Invoke();
        }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>());

        static bool Live(MonoBehaviour b) => !b.destroyed && b.enabled && b.awoken && b.gameObject.activeInHierarchy;

        static void EndOfFrame()
        {
            if (sceneToLoad != null)
            {
                string scene = sceneToLoad;
                sceneToLoad = null;
                foreach (GameObject root in Roots) if (!root.kept) DestroyNow(root);
                var before = new HashSet<GameObject>(objects);
                loading = true;
                try { builders[scene](); }
                finally { loading = false; }
                foreach (GameObject root in Roots) if (!before.Contains(root) && root.activeSelf) Activate(root);
            }
            foreach (Object o in toDestroy.ToList())
            {
                if (o.destroyed) continue;
                if (o is GameObject go) DestroyNow(go);
                else if (o is Component c)
                {
                    c.gameObject.components.Remove(c);
                    Release(c);
                }
            }
            toDestroy.Clear();
        }

        static void DestroyNow(GameObject go)
        {
            if (go.activeInHierarchy) Deactivate(go);
            foreach (Transform child in go.transform) DestroyNow(child.gameObject);
            foreach (Component c in go.components.ToList()) Release(c);
            go.destroyed = true;
            go.transform.parent = null;
            objects.Remove(go);
        }

        static void Release(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (b.awoken) Call(b, "OnDestroy");
                foreach (Coroutine r in b.coroutines.ToList()) r.Stop();
            }
            c.destroyed = true;
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && b.gameObject.activeInHierarchy && !b.destroyed) Call(b, "OnEnable");
        }

        /// <summary>Awake (first time only) and OnEnable on the object and its active children.</summary>
        internal static void Activate(GameObject go)
        {
            if (loading) return;
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList()) Wake(b);
            foreach (Transform child in go.transform) if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        /// <summary>OnDisable on the object and its active children; their coroutines stop.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (b.awoken && b.enabled) Call(b, "OnDisable");
                foreach (Coroutine r in b.coroutines.ToList()) r.Stop();
            }
            foreach (Transform child in go.transform) if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static MethodInfo Method(Type type, string name) =>
            type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);

        static void Call(MonoBehaviour b, string message)
        {
            MethodInfo m = Method(b.GetType(), message);
            if (m == null) return;
            try { m.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.LogError(b.GetType().Name + "." + message + ": " + e.InnerException); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, name = name };
            c.stack.Push(routine);
            owner.coroutines.Add(c);
            routines.Add(c);
            Step(c);
            return c;
        }

        static bool Ready(Coroutine c)
        {
            switch (c.waitingFor)
            {
                case WaitForSeconds w: return Time.time >= c.since + w.seconds;
                case AsyncOperation op: return op.isDone;
                case WWW www: return www.isDone;
                case Coroutine other: return other.done;
                default: return FrameCount > c.frame;
            }
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogError(c.owner.GetType().Name + " coroutine: " + e);
                    c.Stop();
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.Stop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitingFor = top.Current;
                c.since = Time.time;
                c.frame = FrameCount;
                return;
            }
        }
    }

    /// <summary>Runs queued tasks on the main loop, at the start of the frame after they were queued.</summary>
    public sealed class MainLoopScheduler : TaskScheduler
    {
        readonly List<Task> queue = new List<Task>();

        protected override void QueueTask(Task task)
        {
            lock (queue) queue.Add(task);
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) =>
            !taskWasPreviouslyQueued && TryExecuteTask(task);

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            lock (queue) return queue.ToList();
        }

        internal void RunQueued()
        {
            List<Task> now;
            lock (queue)
            {
                now = queue.ToList();
                queue.Clear();
            }
            foreach (Task t in now)
                if (TryExecuteTask(t) && t.IsFaulted) Debug.LogError(t.Exception.InnerException);
        }

        internal void Clear()
        {
            lock (queue) queue.Clear();
        }
    }
}
