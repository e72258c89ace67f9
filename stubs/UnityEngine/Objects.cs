// Stand-in for the Unity engine (UnityEngine): object model and life cycle (Object, GameObject, Component, MonoBehaviour, coroutines, Invoke, SendMessage, Destroy) and the host API (EngineHost) that runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal bool destroyed;
        string objName = "";

        public virtual string name { get { return objName; } set { objName = value; } }
        public int GetInstanceID() { return id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override int GetHashCode() { return id; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

        static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static implicit operator bool(Object o) { return !Dead(o); }
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return Dead(a) && Dead(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { Engine.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.dontDestroyOnLoad = true;
        }

        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, position, rotation); }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return result as Object[] ?? found.ToArray();
        }
        public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true, inScene, dontDestroyOnLoad;
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true) { foreach (Type t in components) AddComponent(t); }
        internal GameObject(string name, bool register)
        {
            this.name = name;
            transform = (Transform)Engine.CreateComponent(typeof(Transform), this);
            components.Add(transform);
            if (register) Engine.Register(this);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeFlag; } }
        internal bool ActiveInTree { get { return activeFlag && (transform.parent == null || transform.parent.gameObject.ActiveInTree); } }
        public bool activeInHierarchy { get { return inScene && !destroyed && ActiveInTree; } }
        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            bool was = activeInHierarchy;
            activeFlag = value;
            Engine.ActivationChanged(this, was);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject go in Engine.objects.ToArray())
                    if (go.activeInHierarchy && go.transform.parent == null && go.name == parts[0])
                    {
                        Transform t = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            foreach (GameObject go in Engine.objects.ToArray())
                if (go.activeInHierarchy && go.name == name) return go;
            return null;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) { return AddComponent(type, true); }
        internal Component AddComponent(Type type, bool awake)
        {
            foreach (Type req in Engine.RequiredComponents(type))
                if (GetComponent(req) == null) AddComponent(req, awake);
            if (type == typeof(Transform)) return transform;
            Component c = Engine.CreateComponent(type, this);
            if (c == null) return null;
            components.Add(c);
            if (awake && activeInHierarchy) Engine.Awaken(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component[] GetComponents(Type type) { return components.FindAll(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
        public T[] GetComponents<T>() { return Engine.Cast<T>(GetComponents(typeof(T))); }

        internal void Collect(Type type, bool includeInactive, List<Component> into, bool firstOnly, bool isRoot)
        {
            if (!includeInactive && !(isRoot ? ActiveInTree : activeFlag)) return;
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) { into.Add(c); if (firstOnly) return; }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.Collect(type, includeInactive, into, firstOnly, false);
                if (firstOnly && into.Count > 0) return;
            }
        }
        public Component GetComponentInChildren(Type type)
        {
            List<Component> l = new List<Component>();
            Collect(type, false, l, true, true);
            return l.Count > 0 ? l[0] : null;
        }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> l = new List<Component>();
            Collect(type, includeInactive, l, false, true);
            return l.ToArray();
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Engine.Cast<T>(GetComponentsInChildren(typeof(T), includeInactive)); }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = activeInHierarchy && Engine.Message(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public Camera camera { get { return GetComponent<Camera>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
    }

    public class Component : Object
    {
        [ThreadStatic] internal static GameObject pendingOwner;
        internal bool awoken;
        public GameObject gameObject { get; internal set; }

        public Component() { gameObject = pendingOwner; }

        public override string name { get { return gameObject != null ? gameObject.name : base.name; } set { if (gameObject != null) gameObject.name = value; else base.name = value; } }
        public Transform transform { get { return gameObject?.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return gameObject.GetComponentsInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }

        public Camera camera { get { return GetComponent<Camera>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        // Engine components copy their own state when instantiated and react when they wake.
        internal virtual void CopyFrom(Component source) { }
        internal virtual void OnAwake() { }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        /// <summary>
        /// Changing enabled calls no OnEnable or OnDisable here, unlike Unity; the engine only
        /// skips a disabled behaviour's Start and Update.
        /// </summary>
        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
        internal override void CopyFrom(Component source) { isEnabled = ((Behaviour)source).isEnabled; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float resumeTime;
        internal int lastFrame;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName, value != null);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
            IEnumerator routine = (IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
            return Engine.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.methodName == methodName); }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.routine == routine); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.invokes.Add(new Engine.Invocation { target = this, method = methodName, due = Time.time + time, repeat = repeatRate });
        }
        public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.target == (object)this); }
        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.target == (object)this && i.method == methodName); }
        public bool IsInvoking() { return Engine.invokes.Exists(i => i.target == (object)this); }
        public bool IsInvoking(string methodName) { return Engine.invokes.Exists(i => i.target == (object)this && i.method == methodName); }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

    // The engine's side: the scene's objects, the frame loop and the scripts' life cycle.
    internal static class Engine
    {
        internal class Invocation { public MonoBehaviour target; public string method; public float due, repeat; }
        class PendingDestroy { public Object obj; public float due; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
        internal static readonly List<string> pendingLoads = new List<string>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static T[] Cast<T>(Component[] items) { T[] r = new T[items.Length]; for (int i = 0; i < r.Length; i++) r[i] = (T)(object)items[i]; return r; }

        internal static void Register(GameObject go) { if (!go.inScene) { go.inScene = true; objects.Add(go); } }

        internal static Component CreateComponent(Type type, GameObject owner)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + type + "' is not a component type that can be added");
                return null;
            }
            GameObject saved = Component.pendingOwner;
            Component.pendingOwner = owner;
            try
            {
                Component c = (Component)Activator.CreateInstance(type, true);
                c.gameObject = owner;
                return c;
            }
            catch (Exception e) { Debug.LogException(e.InnerException ?? e); return null; }
            finally { Component.pendingOwner = saved; }
        }

        internal static IEnumerable<Type> RequiredComponents(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), false))
                    foreach (Type r in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                        if (r != null) yield return r;
        }

        // The most derived method of that name taking no argument or one (any visibility).
        internal static MethodInfo FindMethod(Type type, string name, bool preferOneArg)
        {
            var key = (type, name, preferOneArg);
            lock (methods)
                if (methods.TryGetValue(key, out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(AnyInstance))
                {
                    if (m.Name != name || m.IsAbstract || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n > 1) continue;
                    // When several methods match, the one whose parameter count fits preferOneArg
                    // wins. The search stops before MonoBehaviour, and null results are cached
                    // too.
                    if (found == null || (n == 1) == preferOneArg) found = m;
                }
            }
            lock (methods) methods[key] = found;
            return found;
        }

        // Calls a script method, logging its exception as the engine does.
        internal static object Call(MethodInfo m, object target, object arg)
        {
            try
            {
                object[] args = m.GetParameters().Length == 1 ? new[] { arg } : null;
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        /// <summary>
        /// The frame loop calls only Awake, Start, Update and OnDestroy through here, so unlike
        /// Unity no OnEnable, OnDisable, FixedUpdate or LateUpdate is ever called. A returned
        /// IEnumerator is started as a coroutine whatever the method, where Unity allows this for
        /// Start but not for Awake or Update.
        /// </summary>
        static void CallLifecycle(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, false);
            if (m == null || m.GetParameters().Length != 0) return;
            if (Call(m, mb, null) is IEnumerator routine) StartCoroutine(mb, routine, null);
        }

        internal static bool Message(GameObject go, string name, object arg)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                MethodInfo m = FindMethod(c.GetType(), name, arg != null);
                if (m == null) continue;
                ParameterInfo[] ps = m.GetParameters();
                // A one-parameter handler whose type doesn't accept the argument is skipped and
                // does not count as a receiver.
                if (ps.Length == 1 && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg)) continue;
                received = true;
                Call(m, c, arg);
            }
            return received;
        }

        internal static void Awaken(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            try { c.OnAwake(); } catch (Exception e) { Debug.LogException(e); }
            if (c is MonoBehaviour mb) CallLifecycle(mb, "Awake");
        }

        static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
                foreach (Transform t in list[i].transform.children) list.Add(t.gameObject);
            return list;
        }

        // After an object's active state or parent changes: wake what became active, stop coroutines of what went inactive.
        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            foreach (GameObject g in Subtree(go))
            {
                if (now && g.activeInHierarchy)
                    foreach (Component c in g.components.ToArray()) Awaken(c);
                // Deactivation stops the subtree's coroutines for good; reactivation wakes
                // components not yet awoken but restarts no coroutines.
                if (!now)
                    foreach (Component c in g.components) if (c is MonoBehaviour mb) StopCoroutines(mb, co => true);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == (object)owner && match(co)) co.done = true;
        }

        static void Step(Coroutine co)
        {
            co.lastFrame = Time.frameCount;
            co.waitFor = null;
            while (!co.done && co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!moved) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (y is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
                co.waitFor = y;
                return;
            }
            co.done = true;
        }

        static bool Ready(Coroutine co)
        {
            // A coroutine never advances twice in one frame, so one started during Update first
            // resumes in the next frame.
            if (co.lastFrame == Time.frameCount) return false;
            switch (co.waitFor)
            {
                case WaitForSeconds _: return Time.time >= co.resumeTime;
                case WWW www: return www.isDone;
                case Coroutine other: return other.done;
                // Anything else yielded, null included, resumes in the next frame's coroutine
                // pass, which comes after every Update.
                default: return true;
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is Collider col) col.removed = true;
            // A collider is dropped from raycasts and overlap tests at once, though the object
            // itself is destroyed only in the frame's destroy pass; a t of zero or less means this
            // frame.
            destroys.Add(new PendingDestroy { obj = obj, due = t > 0 ? Time.time + t : float.NegativeInfinity });
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            // OnDestroy runs on every awoken behaviour of the whole subtree before any object in
            // it is flagged destroyed, so handlers can still reach siblings and children.
            if (obj is GameObject go)
            {
                List<GameObject> all = Subtree(go);
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) CallLifecycle(mb, "OnDestroy");
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components) Forget(c);
                    g.destroyed = true;
                    objects.Remove(g);
                }
                Transform p = go.transform.parent;
                if (p != null) p.children.Remove(go.transform);
            }
            else if (obj is Component comp)
            {
                if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
                if (comp is MonoBehaviour mb && mb.awoken) CallLifecycle(mb, "OnDestroy");
                Forget(comp);
                comp.gameObject?.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is Collider col) col.removed = true;
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, co => true);
                invokes.RemoveAll(i => i.target == (object)mb);
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour mb && !mb.destroyed) list.Add(mb);
            return list;
        }

        internal static void Frame(float dt)
        {
            Time.BeginFrame(dt);
            Input.BeginFrame();

            // Start runs in up to 8 passes so that behaviours added by another Start in this frame
            // start too; any left after that wait for the next frame.
            for (int pass = 0; pass < 8; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in Behaviours())
                {
                    if (mb.started || !mb.enabled || !mb.awoken || mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
                    mb.started = any = true;
                    CallLifecycle(mb, "Start");
                }
                if (!any) break;
            }
            // Physics steps once per frame whatever dt is, after Start and before Update, unlike
            // Unity's fixed-time steps.
            Physics.Step();

            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) CallLifecycle(mb, "Update");

            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (Ready(co)) Step(co);
            }
            coroutines.RemoveAll(c => c.done);

            foreach (Invocation inv in invokes.ToArray())
            {
                // A due invoke runs at most once per frame. A repeating one moves its due time on
                // by one repeat each run, so after a long frame it catches up over the following
                // frames.
                if (inv.due > Time.time || !invokes.Contains(inv)) continue;
                if (inv.repeat > 0) inv.due += inv.repeat; else invokes.Remove(inv);
                if (inv.target.destroyed) { invokes.Remove(inv); continue; }
                MethodInfo m = FindMethod(inv.target.GetType(), inv.method, false);
                // The method is looked up with no argument. A missing method is logged and, for a
                // repeating invoke, tried again at each repeat.
                if (m == null || m.GetParameters().Length != 0) Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
                else Call(m, inv.target, null);
            }

            for (int pass = 0; pass < 16; pass++)
            {
                // Up to 16 passes run, so destroys scheduled by OnDestroy handlers in this frame
                // are carried out too.
                List<PendingDestroy> due = destroys.FindAll(d => d.due <= Time.time);
                if (due.Count == 0) break;
                destroys.RemoveAll(d => d.due <= Time.time);
                foreach (PendingDestroy d in due) DestroyNow(d.obj);
            }

            // Levels load at the end of the frame through the host's SceneBuilder, which must
            // create the scene's objects. A plain load first destroys every root object not marked
            // DontDestroyOnLoad, while an additive one (queued with a leading plus) keeps them.
            while (pendingLoads.Count > 0)
            {
                string level = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                bool additive = level.StartsWith("+");
                if (additive) level = level.Substring(1);
                else
                {
                    foreach (GameObject go in objects.ToArray())
                        if (go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
                    Application.loadedLevelName = level;
                }
                if (EngineHost.SceneBuilder == null) Debug.LogError("No scene builder to load level '" + level + "'");
                else try { EngineHost.SceneBuilder(level); } catch (Exception e) { Debug.LogException(e); }
            }
            Input.EndFrame();
        }

        internal static void Reset()
        {
            // Up to 4 passes run, since OnDestroy handlers may create new root objects; whatever
            // remains after that is dropped from the list without OnDestroy.
            for (int pass = 0; pass < 4 && objects.Count > 0; pass++)
                foreach (GameObject go in objects.ToArray())
                    if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            pendingLoads.Clear();
        }
    }

    // The host's side (the player and the tests): builds scenes, runs frames, feeds input.
    public static class EngineHost
    {
        public static Action<string> SceneBuilder;
        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// Call this before each run. It clears the scene, timers, input and PlayerPrefs cache, and
        /// points persistentDataPath at the given folder, from which PlayerPrefs is read again on
        /// next use.
        /// </summary>
        public static void Reset(string persistentDataPath)
        {
            Engine.Reset();
            Physics.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            QuitRequested = false;
            Application.loadedLevelName = "";
            Application.persistentDataPath = persistentDataPath;
        }

        /// <summary>
        /// Each call is one whole frame of deltaTime seconds, run in this order: Start, physics,
        /// Update, coroutines, invokes, destroys, then level loads.
        /// </summary>
        public static void Frame(float deltaTime) { Engine.Frame(deltaTime); }
        public static void SetTouches(params Touch[] touches) { Input.SetTouches(touches); }
        public static void PressKey(KeyCode key) { Input.PressKey(key); }
        public static void SetScreen(int width, int height) { Screen.Set(width, height); }
        public static GameObject[] SceneObjects() { return Engine.objects.FindAll(g => !g.destroyed).ToArray(); }
    }
}
