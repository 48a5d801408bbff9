// Stand-in for the Unity engine (Unity is the host program and is not here): the object model,
// the life cycle, coroutines, transforms and the frame loop that the start and the tests drive.
// Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        /// <summary>
        /// Equality here is by reference only, so unlike Unity a destroyed object is not Equals to
        /// null even though == reports it as null.
        /// </summary>
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// This gives only the name, or the type name when the name is null, unlike Unity, which
        /// adds the type in parentheses after the name.
        /// </summary>
        public override string ToString() => name ?? GetType().Name;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var go = original is Component c ? c.gameObject : (GameObject)(Object)original;
            var map = Cloner.CloneHierarchy(go);
            var root = (GameObject)map[go];
            root.name = go.name + "(Clone)";
            if (parent != null)
                root.transform.SetParent(parent, false);
            Engine.Activate(root);
            return (T)map[original];
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj == null)
                return;
            Engine.destroyQueue.Add((Time.time + t, obj));
        }

        /// <summary>
        /// The body is empty, so the target gets no protection from scene changes; Engine.Reset
        /// destroys it along with every other object.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in Engine.objects)
            {
                if (go.destroyed || !go.activeInHierarchy)
                    continue;
                foreach (var c in go.components)
                    if (c is T t)
                        return t;
            }
            return null;
        }

        internal Object CloneShallow() => (Object)MemberwiseClone();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        /// <summary>
        /// A plain field that takes any string, unlike Unity, where setting a tag that is not
        /// defined in the project throws.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
            foreach (var t in types)
                AddComponent(t);
        }

        internal GameObject(bool bare) { }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal void Attach(Component c)
        {
            c.gameObject = this;
            if (c is Transform t)
                transform = t;
            components.Add(c);
        }

        public void SetActive(bool value)
        {
            if (active == value || destroyed)
                return;
            var before = Engine.Subtree(this).Where(g => g.activeInHierarchy).ToList();
            active = value;
            if (value)
                Engine.Activate(this);
            else
                foreach (var g in before)
                    Engine.Deactivate(g);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is Behaviour b)
                Engine.Register(b);
            if (c is Collider2D col)
                Engine.colliders.Add(col);
            if (activeInHierarchy)
                Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>()
        {
            foreach (var g in Engine.Subtree(this))
            {
                if (!g.activeInHierarchy)
                    continue;
                foreach (var c in g.components)
                    if (!c.destroyed && c is T t)
                        return t;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Engine.Subtree(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        // Life-cycle state that the engine keeps; a copy starts fresh.
        internal bool awoken, enableCalled;
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool started;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                if (awoken && gameObject.activeInHierarchy)
                {
                    if (value)
                        Engine.Enable(this);
                    else
                        Engine.Disable(this);
                }
            }
        }

        public bool isActiveAndEnabled => isEnabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);

        public Coroutine StartCoroutine(string methodName)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            return StartCoroutine((IEnumerator)m.Invoke(this, null), methodName);
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, methodName = methodName };
            co.stack.Push(routine);
            Engine.coroutines.Add(co);
            Engine.Advance(co);
            return co;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in Engine.coroutines.Where(c => c.owner == this && c.stack.Count > 0 && c.stack.Last() == routine))
                co.done = true;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var co in Engine.coroutines.Where(c => c.owner == this && c.methodName == methodName))
                co.done = true;
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add((Time.time + time, this, methodName));
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            var pos = position;
            var rot = rotation;
            var scale = lossyScale;
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            parentTransform = p;
            if (p != null)
                p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public int childCount => children.Count;

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 w)
        {
            if (parentTransform != null)
                w = parentTransform.InverseTransformPoint(w);
            var p = Quaternion.Inverse(localRotation) * (w - localPosition);
            return new Vector3(Div(p.x, localScale.x), Div(p.y, localScale.y), Div(p.z, localScale.z));
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.World ? translation : rotation * translation;
        }

    }

    public enum Space { World, Self }

    public static partial class Application
    {
        public static int targetFrameRate = -1;
    }

    public static class Time
    {
        public static float timeScale = 1f;
        /// <summary>
        /// Time advances only when Engine.Step runs, by one fixed deltaTime each frame, so it never
        /// follows the wall clock as Unity's does.
        /// </summary>
        public static float time { get; internal set; }
        /// <summary>
        /// The frame length is fixed at 1/targetFrameRate, or 1/60 when no rate is set, instead of
        /// being measured. For example, targetFrameRate 30 gives about 0.0333 each frame whatever
        /// the real time spent.
        /// </summary>
        public static float unscaledDeltaTime => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
        public static float deltaTime => unscaledDeltaTime * timeScale;
        /// <summary>
        /// The same value as deltaTime, with no smoothing over past frames as Unity applies.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float resumeAt;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        /// <summary>
        /// Progress is only 0 or 1 here, unlike Unity, which reports fractions while the operation
        /// is under way.
        /// </summary>
        public virtual float progress => isDone ? 1f : 0f;
    }

    public static class Debug
    {
        /// <summary>Where the log goes; the start and the tests read it.</summary>
        public static Action<string> output = Console.WriteLine;
        public static void Log(object message) => output(Convert.ToString(message));
        public static void LogWarning(object message) => output("[warning] " + message);
        public static void LogError(object message) => output("[error] " + message);
        public static void LogException(Exception e) => output("[exception] " + e);
    }

    /// <summary>
    /// The frame loop of the stand-in engine. Each Step is one frame: Start, FixedUpdate, physics and
    /// triggers, Update, coroutines, the frame hooks (tweens, audio), LateUpdate, end-of-frame
    /// coroutines, delayed destroys; then other threads get a moment.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(float at, Object obj)> destroyQueue = new List<(float, Object)>();
        internal static readonly List<(float at, MonoBehaviour target, string method)> invokes = new List<(float, MonoBehaviour, string)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Per-frame work of other stand-ins (tweens, audio, physics), run after Update.</summary>
        public static event Action OnFrame;
        /// <summary>Called by Reset so other stand-ins drop their state.</summary>
        public static event Action OnReset;

        /// <summary>Every live component of a type, in creation order.</summary>
        public static IEnumerable<T> All<T>() => objects.Where(g => !g.destroyed).SelectMany(g => g.GetComponents<T>()).ToList();

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.time += Time.deltaTime;

            foreach (var b in behaviours.ToList())
                if (!b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            Call("FixedUpdate");
            Physics2D.Simulate();
            Call("Update");
            RunCoroutines(false);
            foreach (var i in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(i);
                if (!i.target.destroyed)
                    Send(i.target, i.method);
            }
            try
            {
                OnFrame?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            Call("LateUpdate");
            RunCoroutines(true);
            foreach (var d in destroyQueue.Where(d => d.at <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
            coroutines.RemoveAll(c => c.done);
            Thread.Sleep(1);
        }

        /// <summary>Runs frames for the given seconds of unscaled time.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.unscaledDeltaTime);
            for (int i = 0; i < frames; i++)
                Step();
        }

        /// <summary>Destroys every object (each awoken component gets its OnDestroy) and forgets all engine state, for a fresh scene.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList())
            {
                go.destroyed = true;
                foreach (var c in go.components)
                {
                    if (c.awoken)
                        Send(c, "OnDestroy");
                    c.destroyed = true;
                }
            }
            objects.Clear();
            behaviours.Clear();
            colliders.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            Time.timeScale = 1f;
            OnReset?.Invoke();
        }

        static void Call(string message)
        {
            foreach (var b in behaviours.ToList())
                if (b.started && b.isActiveAndEnabled)
                    Send(b, message);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out var m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name);
                methods[(type, name)] = m;
            }
            return m;
        }

        /// <summary>Sends a Unity message to a script, as Unity does: errors are logged, not thrown.</summary>
        public static void Send(Component c, string message, params object[] args)
        {
            var m = FindMethod(c.GetType(), message);
            if (m == null)
                return;
            try
            {
                m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Register(Behaviour b)
        {
            if (b is MonoBehaviour mb)
                behaviours.Add(mb);
        }

        internal static IEnumerable<GameObject> Subtree(GameObject root)
        {
            yield return root;
            foreach (var child in root.transform.children.ToList())
                foreach (var g in Subtree(child.gameObject))
                    yield return g;
        }

        internal static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy)
                Enable(b);
        }

        internal static void Enable(Behaviour b)
        {
            if (b.enableCalled)
                return;
            b.enableCalled = true;
            Send(b, "OnEnable");
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.enableCalled)
                return;
            b.enableCalled = false;
            Send(b, "OnDisable");
        }

        /// <summary>Awake and OnEnable for every object of the subtree that is now active.</summary>
        internal static void Activate(GameObject root)
        {
            foreach (var g in Subtree(root))
                foreach (var c in g.components.ToList())
                    if (!c.destroyed && g.activeInHierarchy)
                        Wake(c);
        }

        internal static void Deactivate(GameObject g)
        {
            foreach (var c in g.components.ToList())
            {
                if (c is Behaviour b)
                    Disable(b);
                if (c is MonoBehaviour mb)
                    foreach (var co in coroutines.Where(co => co.owner == mb))
                        co.done = true;
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
                return;
            if (obj is GameObject go)
            {
                var all = Subtree(go).ToList();
                foreach (var g in all)
                    if (g.activeInHierarchy)
                        Deactivate(g);
                foreach (var g in all)
                {
                    foreach (var c in g.components.ToList())
                        DestroyComponent(c);
                    g.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.SetParent(null, false);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b)
                    Disable(b);
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.awoken)
                Send(c, "OnDestroy");
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                foreach (var co in coroutines.Where(co => co.owner == mb))
                    co.done = true;
            }
            if (c is Collider2D col)
                colliders.Remove(col);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done || (co.waitFor is WaitForEndOfFrame) != endOfFrame)
                    continue;
                if (co.waitFor is WaitForSeconds && Time.time + 1e-4f < co.resumeAt)
                    continue;
                if (co.waitFor is Coroutine other && !other.done)
                    continue;
                if (co.waitFor is AsyncOperation op && !op.isDone)
                    continue;
                Advance(co);
            }
        }

        /// <summary>Runs a coroutine to its next yield; a yielded enumerator runs nested, at once.</summary>
        internal static void Advance(Coroutine co)
        {
            co.waitFor = null;
            while (!co.done && co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitFor = y;
                if (y is WaitForSeconds w)
                    co.resumeAt = Time.time + w.seconds;
                return;
            }
            co.done = true;
        }
    }

    /// <summary>Instantiate's copy: references inside the copied hierarchy point at the copies,
    /// [Serializable] plain classes are copied by value, as Unity's serializer does.</summary>
    static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

        internal static Dictionary<object, object> CloneHierarchy(GameObject source)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var comps = new List<Component>();
            Copy(source, null, map, comps);
            foreach (var c in comps)
                RemapFields(c, map);
            return map;
        }

        static void Copy(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> comps)
        {
            var go = new GameObject(true) { name = src.name, tag = src.tag, active = src.active };
            Engine.objects.Add(go);
            map[src] = go;
            foreach (var c in src.components)
            {
                // The copy takes every field of the original, serialized or not, unlike Unity's
                // Instantiate, which carries over only serialized fields and leaves the others at
                // their defaults. Only the life-cycle flags and the Transform links are then
                // reset.
                var copy = (Component)c.CloneShallow();
                copy.awoken = copy.enableCalled = false;
                if (copy is Behaviour b)
                    b.started = false;
                if (copy is Transform t)
                {
                    // A shallow copy shares the children list; the copy gets its own.
                    t.parentTransform = null;
                    t.children = new List<Transform>();
                }
                go.Attach(copy);
                map[c] = copy;
                comps.Add(copy);
                if (copy is Behaviour beh)
                    Engine.Register(beh);
                if (copy is Collider2D col)
                    Engine.colliders.Add(col);
            }
            var tr = go.transform;
            if (parent != null)
            {
                tr.parentTransform = parent;
                parent.children.Add(tr);
            }
            foreach (var child in src.transform.children)
                Copy(child.gameObject, tr, map, comps);
        }

        static FieldInfo[] Fields(Type type)
        {
            if (!fields.TryGetValue(type, out var list))
            {
                var all = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                    all.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsInitOnly && !f.FieldType.IsPrimitive && f.FieldType != typeof(string) && !f.FieldType.IsEnum
                            && f.Name != "<gameObject>k__BackingField" && f.DeclaringType != typeof(Transform)));
                fields[type] = list = all.ToArray();
            }
            return list;
        }

        static void RemapFields(object target, Dictionary<object, object> map)
        {
            foreach (var f in Fields(target.GetType()))
            {
                var v = f.GetValue(target);
                var r = Remap(v, map);
                if (!ReferenceEquals(v, r))
                    f.SetValue(target, r);
            }
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum)
                return v;
            if (map.TryGetValue(v, out var mapped))
                return mapped;
            switch (v)
            {
                case Object _:
                    return v;
                case Delegate d:
                    Delegate result = null;
                    foreach (var part in d.GetInvocationList())
                        result = Delegate.Combine(result, part.Target != null && map.TryGetValue(part.Target, out var t)
                            ? Delegate.CreateDelegate(part.GetType(), t, part.Method) : part);
                    return result;
                case Array a:
                    var arr = (Array)a.Clone();
                    map[v] = arr;
                    for (int i = 0; i < arr.Length; i++)
                        arr.SetValue(Remap(arr.GetValue(i), map), i);
                    return arr;
                case IList list when v.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(v.GetType());
                    map[v] = copy;
                    foreach (var item in list)
                        copy.Add(Remap(item, map));
                    return copy;
            }
            var type = v.GetType();
            if (type.IsValueType || !type.IsDefined(typeof(SerializableAttribute), false))
                return v;
            var clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
            map[v] = clone;
            RemapFields(clone, map);
            return clone;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }
}
