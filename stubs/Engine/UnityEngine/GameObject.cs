// Stand-in for the Unity engine's GameObject: components, activation with the MonoBehaviour
// messages it sends, destruction and hierarchy cloning. Objects made while a prefab file is read are
// assets, outside the scene: they get no messages until Instantiate makes a live copy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform m_Transform;
        internal bool activeSelfFlag = true;
        internal bool isAsset;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, EngineHost.loadingAsset) { }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            AttachComponent(new Transform());
            if (!isAsset) EngineHost.Register(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_Transform; } }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy
        {
            get { return activeSelfFlag && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Unity throws when a destroyed GameObject is used. Here SetActive on a destroyed
            // object returns quietly and changes nothing.
            if (activeSelfFlag == value || destroyed) return;
            bool wasActive = activeInHierarchy;
            activeSelfFlag = value;
            if (isAsset) return;
            if (!wasActive && activeInHierarchy) SendActivate();
            else if (wasActive && !activeInHierarchy) SendDeactivate();
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in m_Transform.children.ToArray())
                foreach (var g in child.gameObject.SelfAndDescendants()) yield return g;
        }

        internal void SendActivate()
        {
            foreach (var g in SelfAndDescendants().ToList())
            {
                if (!g.activeInHierarchy) continue;
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
                    if (mb.enabled && !mb.destroyed && g.activeInHierarchy) mb.Activate();
            }
        }

        internal void SendDeactivate()
        {
            foreach (var g in SelfAndDescendants().ToList())
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
                    if (!mb.destroyed) mb.Deactivate();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            if (c is Transform t) { ReplaceTransform(t); return t; }
            AttachComponent(c);
            if (!isAsset && c is MonoBehaviour mb && activeInHierarchy) mb.Activate();
            return c;
        }

        internal void AttachComponent(Component c)
        {
            c.go = this;
            if (c is Transform t) m_Transform = t;
            components.Add(c);
            c.OnAttached();
        }

        void ReplaceTransform(Transform t)
        {
            var old = m_Transform;
            t.go = this;
            t.CopyFrom(old);
            components[components.IndexOf(old)] = t;
            m_Transform = t;
            old.destroyed = true;
        }

        internal void RemoveComponent(Component c)
        {
            if (c is MonoBehaviour mb && !isAsset)
            {
                if (activeInHierarchy && mb.enabled) mb.Deactivate();
                if (mb.awoken) mb.Call("OnDestroy");
            }
            components.Remove(c);
            c.destroyed = true;
        }

        internal void DestroyHierarchy()
        {
            if (destroyed) return;
            if (!isAsset && activeInHierarchy) SendDeactivate();
            foreach (var g in SelfAndDescendants().Reverse().ToList())
            {
                if (!g.isAsset)
                    foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
                        if (mb.awoken && !mb.destroyed) mb.Call("OnDestroy");
                foreach (var c in g.components) c.destroyed = true;
                g.destroyed = true;
                EngineHost.Unregister(g);
            }
            m_Transform.SetParentInternal(null);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            foreach (var g in SelfAndDescendants())
            {
                if (!g.activeInHierarchy && !isAsset) continue;
                var c = g.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        public T GetComponentInParent<T>()
        {
            // Unity's GetComponentInParent without includeInactive returns only components on
            // active GameObjects. This walk checks no activity, so it can return a component found
            // on an inactive object or parent.
            for (var t = m_Transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (var g in SelfAndDescendants())
            {
                if (!includeInactive && !g.activeInHierarchy && !isAsset) continue;
                foreach (var c in g.components) if (c is T tc && !c.destroyed) list.Add(tc);
            }
            return list.ToArray();
        }

        internal GameObject CloneHierarchy() { return CloneHierarchy(new Dictionary<Object, Object>()); }

        internal GameObject CloneHierarchy(Dictionary<Object, Object> map)
        {
            EngineHost.loadingAsset = true;
            GameObject root;
            try { root = CloneObjects(this, null, map); }
            finally { EngineHost.loadingAsset = false; }
            root.name = name + "(Clone)";
            Func<Object, Object> remap = o => map.TryGetValue(o, out var m) ? m : o;
            foreach (var pair in map)
                if (pair.Key is Component src) Cloning.CopySerialized(src, pair.Value, remap);
            foreach (var g in root.SelfAndDescendants()) { g.isAsset = false; EngineHost.Register(g); }
            if (root.activeInHierarchy) root.SendActivate();
            return root;
        }

        static GameObject CloneObjects(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name, true);
            map[src] = dst;
            dst.activeSelfFlag = src.activeSelfFlag;
            foreach (var c in src.components)
            {
                if (c is Transform t)
                {
                    if (t.GetType() != typeof(Transform)) dst.ReplaceTransform((Transform)Activator.CreateInstance(t.GetType(), true));
                    map[t] = dst.m_Transform;
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.AttachComponent(copy);
                map[c] = copy;
            }
            if (parent != null) dst.m_Transform.SetParentInternal(parent);
            foreach (var child in src.m_Transform.children) CloneObjects(child.gameObject, dst.m_Transform, map);
            return dst;
        }
    }
}
