// Plain stand-in for the Unity engine type GameObject: components, activation, layer, tag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps an object's components with its Transform first, adds the object to Engine's list when
    /// built, and has Engine sync scripts when one is added or activation changes.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool activeSelfRaw = true;
        internal bool isPrefab, keep; // isPrefab: a registered prefab root; keep: DontDestroyOnLoad root

        /// <summary>
        /// Any int is accepted here; Unity reports an error for a layer outside 0 to 31.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string is accepted and CompareTag only compares text; Unity throws when an undefined
        /// tag is assigned.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        /// <summary>Live in the current scene. typeof(RectTransform) among the types gives it a RectTransform.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tr = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            tr.go = this;
            comps.Add(tr);
            Engine.objects.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfRaw;
        public bool activeInHierarchy => activeSelfRaw && (tr.parentT is null || tr.parentT.go.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        /// <summary>Not destroyed and not part of a prefab.</summary>
        internal bool Live
        {
            get
            {
                if (destroyed) return false;
                var t = tr;
                while (!(t.parentT is null)) t = t.parentT;
                return !t.go.isPrefab;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfRaw == value) return;
            activeSelfRaw = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(tr is RectTransform)) tr.BecomeRect();
                return tr;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            if (c is MonoBehaviour mb) Engine.Sync(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in comps) if (!c.destroyed && c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var r = new List<T>();
            foreach (var c in comps) if (!c.destroyed && c is T t) r.Add(t);
            return r.ToArray();
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var r = new List<T>();
            Collect(this, r, includeInactive, true);
            return r.Count > 0 ? r[0] : default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var r = new List<T>();
            Collect(this, r, includeInactive, false);
            return r.ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (var t = tr; !(t is null); t = t.parentT)
                if (t.go.activeInHierarchy) { var c = t.go.GetComponent<T>(); if (c != null) return c; }
            return default;
        }

        // Depth first, this object first (searched even when inactive); inactive children are
        // skipped unless asked for.
        static bool Collect<T>(GameObject g, List<T> r, bool inactive, bool firstOnly, bool root = true)
        {
            if (!inactive && !root && !g.activeSelf) return false;
            foreach (var c in g.comps)
                if (!c.destroyed && c is T t) { r.Add(t); if (firstOnly) return true; }
            foreach (var ch in g.tr.children)
                if (Collect(ch.go, r, inactive, firstOnly, false) && firstOnly) return true;
            return false;
        }
    }
}
