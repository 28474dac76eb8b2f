// Stand-in for the Unity engine (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour):
// objects with Unity's null semantics, a hierarchy of components, the MonoBehaviour messages found by
// name as Unity does, and Instantiate cloning a hierarchy's serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

    public class Object
    {
        internal bool destroyed;
        [SerializeField] internal string m_Name = "";
        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>
        /// The last branch flags any Object that is neither a GameObject nor a Component as
        /// destroyed at once, so it compares equal to null straight away. Unity's Destroy takes
        /// effect only after the current frame's Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go) go.DestroyHierarchy();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which keeps the object alive through scene
        /// loads. EngineHost.Reset destroys such a root like any other.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return go.CloneHierarchy();
            if (original is Component c)
            {
                var map = new Dictionary<Object, Object>();
                c.gameObject.CloneHierarchy(map);
                return map[c];
            }
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            Cloning.CopySerialized(original, copy, o => o);
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
        public Transform transform { get { return go.transform; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        internal virtual void OnAttached() { }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && go != null && go.activeInHierarchy && !destroyed)
                {
                    if (value) mb.Activate(); else mb.Deactivate();
                }
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && go != null && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledCalled;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal void Call(string message)
        {
            var m = FindMessage(GetType(), message);
            if (m == null) return;
            try { m.Invoke(this, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMessage(Type type, string message)
        {
            if (messages.TryGetValue((type, message), out var found)) return found;
            MethodInfo m = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return messages[(type, message)] = m;
        }

        // Awake once, then OnEnable, when the behaviour becomes active and enabled.
        internal void Activate()
        {
            if (!awoken) { awoken = true; Call("Awake"); if (destroyed || !isActiveAndEnabled) return; }
            if (!enabledCalled) { enabledCalled = true; Call("OnEnable"); }
        }

        internal void Deactivate()
        {
            if (enabledCalled) { enabledCalled = false; Call("OnDisable"); }
            foreach (var c in coroutines.ToArray()) c.Stop();
            coroutines.Clear();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + go.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            c.Run();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.Stop();
            coroutines.Remove(routine);
        }
    }

    /// <summary>Copies the serialized fields of a component as Unity's Instantiate does.</summary>
    internal static class Cloning
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldsByType = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldsByType.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            // A public or [SerializeField] field marked [NonSerialized] is still collected here.
            // Unity skips such fields when it serializes or instantiates.
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsInitOnly
                        && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                        list.Add(field);
            return fieldsByType[type] = list.ToArray();
        }

        public static void CopySerialized(object src, object dst, Func<Object, Object> map)
        {
            foreach (var field in SerializedFields(src.GetType()))
                field.SetValue(dst, CopyValue(field.GetValue(src), map));
        }

        static object CopyValue(object v, Func<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map(o);
                case string _: return v;
                case Events.UnityEventBase e: return e.CloneMapped(map);
                case AnimationCurve curve: return new AnimationCurve(curve.keys);
                case Array arr:
                    var copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                    for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
                    return copy;
                case IList list when v.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map));
                    return newList;
                // Any other value, including an instance of a [Serializable] class or a
                // Dictionary, is passed through by reference, so the clone shares it with the
                // original. Unity's Instantiate gives a [Serializable] class field its own copy,
                // and it does not serialize a Dictionary at all.
                default:
                    return v;
            }
        }
    }
}
