// Stand-in for UnityEngine (the Unity engine's scripting API): objects, components, transforms, the
// frame loop that calls MonoBehaviour messages, coroutines, Time and Debug. The host drives it
// headless through Host.RunFrame; there is no renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;
        internal bool destroyPending;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = (object)x == null || x.destroyed;
            bool yNull = (object)y == null || y.destroyed;
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object o) => o != null;

        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && destroyed);

        public override int GetHashCode() => base.GetHashCode();

        // Clones a GameObject tree (or the tree holding a component) into the scene.
        public static Object Instantiate(Object original)
        {
            if ((object)original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Component component = original as Component;
            GameObject source = component != null ? component.gameObject : original as GameObject;
            if ((object)source == null)
            {
                // Any original that is not a GameObject or a component is copied with
                // MemberwiseClone, so reference fields stay shared with the original. Unity
                // instead makes a separate copy of the object's serialized data.
                Object copy = (Object)original.MemberwiseClone();
                copy.destroyed = copy.destroyPending = false;
                return copy;
            }
            GameObject clone = Host.CloneTree(source, null);
            clone.name = source.name + "(Clone)";
            Host.AddToScene(clone);
            return component != null ? clone.components[source.components.IndexOf(component)] : clone;
        }

        // Marks the object for destruction at the end of the frame (a GameObject with its children).
        public static void Destroy(Object obj)
        {
            if ((object)obj == null || obj.destroyed || obj.destroyPending)
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
                return;
            }
            obj.destroyPending = true;
            Host.pending.Add(obj);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;
        private bool active = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool addToScene)
        {
            this.name = name;
            transform = new Transform { owner = this };
            components.Add(transform);
            inScene = addToScene;
            if (addToScene)
            {
                Host.objects.Add(this);
            }
        }

        public Transform transform { get; private set; }

        public bool activeSelf => active;

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parentTransform;
                return active && !destroyed && ((object)parent == null || parent.owner.activeInHierarchy);
            }
        }

        /// <summary>
        /// Neither OnEnable nor OnDisable runs here or anywhere else in this stub. Unity calls them
        /// when a behaviour becomes active or inactive in the hierarchy. Here only Awake, on first
        /// activation, and the stopping of coroutines follow a change.
        /// </summary>
        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            Host.ActivityChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // Adds the [RequireComponent] ones first; Awake runs at once on an active scene object.
        public Component AddComponent(Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
            {
                throw new ArgumentException("AddComponent: " + type + " is not a component type that can be added.");
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.type) == null)
                {
                    AddComponent(require.type);
                }
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            component.owner = this;
            components.Add(component);
            if (inScene && activeInHierarchy)
            {
                Host.Awake(component as MonoBehaviour);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type) => components.Find(c => type.IsInstanceOfType(c));

        // By the class name or the full name.
        public Component GetComponent(string type) => components.Find(c => c.GetType().Name == type || c.GetType().FullName == type);

        // Depth first, self first; only active objects, as in Unity.
        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Host.Tree(this, includeInactive))
            {
                foreach (Component c in go.components)
                {
                    if (c is T t)
                    {
                        found.Add(t);
                    }
                }
            }
            return found.ToArray();
        }

        // Calls the named parameterless method on every MonoBehaviour of this object.
        public void SendMessage(string methodName)
        {
            // Inactive objects receive the message too in this stub. Unity sends no messages to
            // inactive objects. Only methods without parameters are found here.
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                MethodInfo method = c is MonoBehaviour ? Host.FindMessage(c.GetType(), methodName) : null;
                received |= method != null;
                Host.Call(c as MonoBehaviour, method);
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;

        public Transform transform => owner?.transform;

        public override string name
        {
            get { return (object)owner != null ? owner.name : base.name; }
            set
            {
                if ((object)owner != null)
                {
                    owner.name = value;
                }
                base.name = value;
            }
        }

        public T GetComponent<T>() => owner.GetComponent<T>();

        public Component GetComponent(Type type) => owner.GetComponent(type);

        public Component GetComponent(string type) => owner.GetComponent(type);

        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
    }

    // Position only: no rotation or scale, so the world position is the sum of the local positions.
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Vector3 position
        {
            get { return (object)parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = (object)parentTransform == null ? value : value - parentTransform.position; }
        }

        public Transform parent => parentTransform;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        // Follows a path of child names such as "Panel/Button"; inactive children are found too.
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current?.children.Find(c => c.name == part);
            }
            return current;
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            bool was = owner.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
            Host.ActivityChanged(owner, was);
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain flag: setting it runs neither OnEnable nor OnDisable, unlike Unity.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        // The first step runs at once; later steps run once a frame.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new ArgumentNullException("routine");
            }
            if ((object)owner == null || destroyed || !owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            Host.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopAllCoroutines() => Host.coroutines.ForEach(c => c.finished |= c.owner == this);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;

        public RequireComponent(Type requiredComponent)
        {
            type = requiredComponent;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // Yielded in a coroutine, it holds the coroutine while keepWaiting is true.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }

    // Yielded in a coroutine, it holds the coroutine until isDone.
    public class AsyncOperation
    {
        /// <summary>
        /// Only isDone is kept. Unity's AsyncOperation also has progress, priority,
        /// allowSceneActivation and a completed event.
        /// </summary>
        internal volatile bool done;

        public bool isDone => done;
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal bool finished;
        private readonly List<IEnumerator> stack = new List<IEnumerator>();
        private bool waiting;
        private object waitFor;
        private int waitFrame;
        private float waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Add(routine);
        }

        // null or any other value waits a frame; also WaitForSeconds, AsyncOperation, Coroutine.
        private bool Ready()
        {
            if (waitFor is AsyncOperation operation)
            {
                return operation.isDone;
            }
            if (waitFor is Coroutine other)
            {
                return other.finished;
            }
            return Time.frameCount > waitFrame && (!(waitFor is WaitForSeconds) || Time.time >= waitUntil);
        }

        // Runs until the next yield; a yielded IEnumerator runs to its end first.
        internal void Step()
        {
            if (finished || (waiting && !Ready()))
            {
                return;
            }
            waiting = false;
            while (!finished)
            {
                IEnumerator top = stack[stack.Count - 1];
                try
                {
                    if (!top.MoveNext())
                    {
                        stack.RemoveAt(stack.Count - 1);
                        finished = stack.Count == 0;
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    finished = true;
                    return;
                }
                waitFor = top.Current;
                if (waitFor is IEnumerator nested)
                {
                    stack.Add(nested);
                    continue;
                }
                waiting = true;
                waitFrame = Time.frameCount;
                waitUntil = waitFor is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
                return;
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    // Every call writes one line to Console.Out.
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message == null ? "Null" : message.ToString());

        public static void LogWarning(object message) => Log("Warning: " + (message ?? "Null"));

        public static void LogError(object message) => Log("Error: " + (message ?? "Null"));

        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));

        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));

        // The exception with its stack, on one line.
        public static void LogException(Exception exception) => LogError(exception.ToString().Replace("\r", "").Replace("\n", " "));
    }

    // The host's side of the engine: it runs the frames and owns the scene.
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pending = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // One frame: Start (once), FixedUpdate, Update, LateUpdate, then coroutines, then the
        // objects destroyed during the frame go.
        public static void RunFrame(float deltaTime = 1f / 30f)
        {
            // FixedUpdate runs exactly once per frame whatever deltaTime is, whereas Unity runs it
            // zero or more times at a fixed time step. Coroutines resume here after LateUpdate,
            // whereas Unity resumes those waiting on null or WaitForSeconds after Update and
            // before LateUpdate.
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<MonoBehaviour> live = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    live.AddRange(go.components.FindAll(c => c is MonoBehaviour mb && mb.awoken).ConvertAll(c => (MonoBehaviour)c));
                }
            }
            foreach (string message in new[] { "Start", "FixedUpdate", "Update", "LateUpdate" })
            {
                foreach (MonoBehaviour mb in live)
                {
                    if (!mb.destroyed && mb.enabled && mb.owner.activeInHierarchy && mb.started == (message != "Start"))
                    {
                        mb.started = true;
                        Call(mb, FindMessage(mb.GetType(), message));
                    }
                }
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                c.Step();
            }
            coroutines.RemoveAll(c => c.finished);
            DestroyPending();
        }

        // For tests: destroys every scene object at once (OnDestroy runs), stops coroutines and
        // tweens, and resets EventSystem.current and Input.touches.
        public static void Clear()
        {
            objects.ToArray().ForEach(DestroyNow);
            DestroyPending();
            objects.Clear();
            coroutines.Clear();
            DG.Tweening.TweenRunner.KillAll();
            EventSystems.EventSystem.current = null;
            Input.touches = new Touch[0];
        }

        private static void ForEach<T>(this T[] items, Action<T> action) => Array.ForEach(items, action);

        // Found by name in the class and its bases below MonoBehaviour, whatever their access.
        internal static MethodInfo FindMessage(Type type, string name)
        {
            MethodInfo method;
            if (!messages.TryGetValue((type, name), out method))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                }
                messages[(type, name)] = method;
            }
            return method;
        }

        // An exception in a message is logged and the frame goes on.
        internal static void Call(MonoBehaviour target, MethodInfo method)
        {
            try
            {
                // A message written as an iterator, such as IEnumerator Start, is invoked but its
                // returned enumerator is dropped, so its body never runs. Unity instead starts
                // such a Start as a coroutine.
                method?.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal static void Awake(MonoBehaviour mb)
        {
            if ((object)mb != null && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, FindMessage(mb.GetType(), "Awake"));
            }
        }

        // Pre-order; without includeInactive, inactive objects and their subtrees are left out.
        internal static List<GameObject> Tree(GameObject root, bool includeInactive)
        {
            List<GameObject> list = new List<GameObject>();
            if (includeInactive || root.activeInHierarchy)
            {
                list.Add(root);
                root.transform.children.ForEach(c => list.AddRange(Tree(c.owner, includeInactive)));
            }
            return list;
        }

        // Objects that became active get Awake; coroutines of those that became inactive stop.
        internal static void ActivityChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now && !wasActive && go.inScene)
            {
                Tree(go, false).ForEach(o => o.components.ToArray().ForEach(c => Awake(c as MonoBehaviour)));
            }
            else if (wasActive && !now)
            {
                Tree(go, true).ForEach(StopCoroutines);
            }
        }

        private static void StopCoroutines(GameObject go) => coroutines.ForEach(c => c.finished |= (object)c.owner.owner == go);

        internal static GameObject CloneTree(GameObject source, Transform parent)
        {
            GameObject go = new GameObject(source.name, false);
            go.SetActive(source.activeSelf);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.parentTransform = parent;
            parent?.children.Add(go.transform);
            foreach (Component c in source.components.FindAll(c => !(c is Transform)))
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.owner = go;
                CopyFields(c, copy);
                go.components.Add(copy);
            }
            source.transform.children.ForEach(child => CloneTree(child.owner, go.transform));
            return go;
        }

        // Shallow copy of the public and [SerializeField] fields, and of Behaviour.enabled.
        private static void CopyFields(Component from, Component to)
        {
            // This copy differs from Unity's Instantiate in three ways. References to objects
            // inside the copied tree still point at the source's objects rather than at their
            // clones. Fields holding serializable class instances are shared rather than
            // duplicated. Public fields marked NonSerialized are copied too.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    {
                        f.SetValue(to, f.GetValue(from));
                    }
                }
            }
            if (from is Behaviour behaviour)
            {
                ((Behaviour)to).enabled = behaviour.enabled;
            }
        }

        internal static void AddToScene(GameObject root)
        {
            foreach (GameObject go in Tree(root, true))
            {
                go.inScene = true;
                objects.Add(go);
            }
            ActivityChanged(root, false);
        }

        private static void DestroyPending()
        {
            while (pending.Count > 0)
            {
                Object[] batch = pending.ToArray();
                pending.Clear();
                foreach (Object o in batch)
                {
                    if (o is GameObject go)
                    {
                        DestroyNow(go);
                    }
                    else if (o is Component c && !c.destroyed)
                    {
                        OnDestroy(c as MonoBehaviour);
                        c.destroyed = true;
                        c.owner.components.Remove(c);
                    }
                    o.destroyed = true;
                }
            }
        }

        /// <summary>
        /// OnDisable does not run before OnDestroy in this stub. Unity calls it first on an enabled
        /// behaviour of an active object.
        /// </summary>
        private static void OnDestroy(MonoBehaviour mb)
        {
            if ((object)mb != null && mb.awoken && !mb.destroyed)
            {
                Call(mb, FindMessage(mb.GetType(), "OnDestroy"));
                mb.StopAllCoroutines();
            }
        }

        // The object leaves its parent; OnDestroy runs on it, then on its children.
        private static void DestroyNow(GameObject go)
        {
            if (!go.destroyed)
            {
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
                DestroyTree(go);
            }
        }

        private static void DestroyTree(GameObject go)
        {
            go.components.ToArray().ForEach(c => OnDestroy(c as MonoBehaviour));
            go.transform.children.ToArray().ForEach(t => DestroyTree(t.owner));
            StopCoroutines(go);
            go.components.ForEach(c => c.destroyed = true);
            go.destroyed = true;
            objects.Remove(go);
        }
    }
}
