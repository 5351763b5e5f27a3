// The Unity stand-in: objects, game objects, components, behaviours and coroutines, written for the
// game's scripts. Destroyed objects compare equal to null; Instantiate copies a whole hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityStandIn;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    public class Object
    {
        static int lastId;
        internal readonly int id = ++lastId;
        internal bool destroyed;
        string m_Name = string.Empty;

        public virtual string name { get => m_Name; set => m_Name = value ?? string.Empty; }

        public int GetInstanceID() => id;

        static bool Alive(Object o) => !(o is null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool la = Alive(a), lb = Alive(b);
            if (!la || !lb) return la == lb;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && !Alive(this);
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original) where T : Object
        {
            Transform t = TransformOf(original);
            // When the original is neither a game object nor a component, this stub makes a
            // shallow member copy that keeps the original's name and instance ID, while Unity
            // gives every clone a new instance ID and a name ending in (Clone). A null original
            // fails here with a NullReferenceException, while Unity throws an ArgumentException.
            return t == null ? (T)original.MemberwiseClone() : Copier.Copy(original, null, t.position, t.rotation, true);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            Transform t = TransformOf(original);
            if (!worldPositionStays) return Copier.Copy(original, parent, t.localPosition, t.localRotation, false);
            return Copier.Copy(original, parent, t.position, t.rotation, true);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Copier.Copy(original, null, position, rotation, true);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Copier.Copy(original, parent, position, rotation, true);

        static Transform TransformOf(Object o) => o is GameObject g ? g.transform : o is Component c ? c.transform : null;

        public static void Destroy(Object obj) => Destroy(obj, 0);

        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            Host.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!Alive(obj)) return;
            Host.DestroyNow(obj);
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Host.Objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) return go;
                Component c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            this.components.Add(m_Transform);
            Host.AddObject(this);
            foreach (Type t in components)
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public int layer { get; set; }
        /// <summary>
        /// This stub takes any string as a tag, unlike Unity, which throws when the tag is not
        /// defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || destroyed) return;
            m_ActiveSelf = value;
            if (value) Host.Wake(this);
            else Host.Deactivated(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (!Host.Building && activeInHierarchy && c is MonoBehaviour mb) Host.Awake(mb);
            return c;
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            components.Add(c);
            Host.Register(c);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (!c.destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(m_Transform, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.m_GameObject.activeInHierarchy) return;
            foreach (Component c in t.m_GameObject.components)
                if (!c.destroyed && c is T x) list.Add(x);
            foreach (Transform child in t.children.ToArray()) Collect(child, includeInactive, list);
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.m_Transform;
        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);

        /// <summary>Runs once a frame, after the coroutines, for the engine's own working parts.</summary>
        internal virtual void EngineTick() { }
        internal virtual bool Ticks => false;
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isActiveAndEnabled => m_Enabled && !destroyed && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awakened, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal Messages messages;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // The coroutine starts even when the game object is inactive, while Unity refuses to
            // start it and logs an error.
            var c = new Coroutine { routine = routine, owner = this };
            coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(Coroutine c)
        {
            if (c == null) return;
            c.done = true;
            coroutines.Remove(c);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.routine == routine) StopCoroutine(c);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray()) StopCoroutine(c);
        }
    }

    /// <summary>The message methods that a script declares, found by name on its class or its bases.</summary>
    internal sealed class Messages
    {
        static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
        public MethodInfo Awake, Start, Update, FixedUpdate, LateUpdate, OnDestroy, OnAnimatorIK;

        public static Messages Of(Type type)
        {
            if (cache.TryGetValue(type, out Messages m)) return m;
            m = new Messages
            {
                Awake = Find(type, "Awake"), Start = Find(type, "Start"), Update = Find(type, "Update"),
                FixedUpdate = Find(type, "FixedUpdate"), LateUpdate = Find(type, "LateUpdate"),
                OnDestroy = Find(type, "OnDestroy"), OnAnimatorIK = Find(type, "OnAnimatorIK") ?? Find(type, "OnAnimatorIK", typeof(int)),
            };
            cache[type] = m;
            return m;
        }

        public static MethodInfo Find(Type type, string name, params Type[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(flags))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = mi.GetParameters();
                    if (ps.Length != args.Length) continue;
                    bool match = true;
                    for (int i = 0; i < ps.Length; i++) match &= ps[i].ParameterType.IsAssignableFrom(args[i]);
                    if (match) return mi;
                }
            return null;
        }

        public static void Call(MethodInfo mi, object target, params object[] args)
        {
            if (mi == null) return;
            int count = mi.GetParameters().Length;
            if (count != args.Length) args = count == 0 ? new object[0] : new object[] { 0 };
            try { mi.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal int readyFrame;
        internal float readyTime;
        internal Coroutine waitingFor;

        internal bool Ready => !done && Time.frameCount >= readyFrame && Time.time + 1e-4f >= readyTime && (waitingFor == null || waitingFor.done);

        internal void Advance()
        {
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (done) return;
            if (!more)
            {
                done = true;
                owner.coroutines.Remove(this);
                return;
            }
            object y = routine.Current;
            readyFrame = Time.frameCount + 1;
            readyTime = 0;
            waitingFor = null;
            if (y is WaitForSeconds w) readyTime = Time.time + w.seconds;
            else if (y is Coroutine c) waitingFor = c;
            else if (y is IEnumerator e) waitingFor = owner.StartCoroutine(e);
        }
    }

    /// <summary>Instantiate's copy of a hierarchy: every component anew, with the original's serialized fields.</summary>
    internal static class Copier
    {
        public static T Copy<T>(T original, Transform parent, Vector3 position, Quaternion rotation, bool world) where T : Object
        {
            GameObject source = original is GameObject g ? g : ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            bool building = Host.Building;
            Host.Building = true;
            GameObject copy;
            try
            {
                copy = CopyObject(source, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
                copy.transform.SetParent(parent, false);
                if (world) { copy.transform.position = position; copy.transform.rotation = rotation; }
                else { copy.transform.localPosition = position; copy.transform.localRotation = rotation; }
            }
            finally { Host.Building = building; }
            if (!building) Host.Wake(copy);
            return (T)map[original];
        }

        static GameObject CopyObject(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.m_ActiveSelf = source.m_ActiveSelf;
            source.transform.CopyPoseTo(copy.transform);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject cc = CopyObject(child.gameObject, map);
                cc.transform.SetParent(copy.transform, false);
                child.CopyPoseTo(cc.transform);
            }
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsInitOnly || f.GetCustomAttribute<NonSerializedAttribute>() != null) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    object v = f.GetValue(from);
                    if (TryMap(v, f.FieldType, map, out object mapped)) f.SetValue(to, mapped);
                }
        }

        static bool TryMap(object v, Type type, Dictionary<Object, Object> map, out object mapped)
        {
            mapped = v;
            if (v == null) return !type.IsValueType;
            if (v is Object o) { if (map.TryGetValue(o, out Object m)) mapped = m; return true; }
            if (v is string || type.IsValueType || type.IsEnum) return true;
            if (v is Array arr && Plain(type.GetElementType()))
            {
                var a = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) { TryMap(arr.GetValue(i), type.GetElementType(), map, out object e); a.SetValue(e, i); }
                mapped = a;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && Plain(type.GetGenericArguments()[0]))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object e in (IList)v) { TryMap(e, type.GetGenericArguments()[0], map, out object me); list.Add(me); }
                mapped = list;
                return true;
            }
            // Any other reference type, such as a [Serializable] class or an array or list of one,
            // is left out here, so the clone keeps the value its constructor gave. Unity copies
            // such serializable values in depth.
            return false;
        }

        static bool Plain(Type t) => typeof(Object).IsAssignableFrom(t) || t.IsValueType || t == typeof(string);
    }
}
