// Plain stand-in for the Unity engine type UnityEngine.Object: names, "fake null" after Destroy,
// Instantiate (a clone of the object tree with its component fields), FindObjectOfType,
// DontDestroyOnLoad. Written from what src calls; the rules are in design.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

// [Serializable]/[NonSerialized] are read as the engine reads them (what a copy keeps).
#pragma warning disable SYSLIB0050

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] string m_Name;
        [NonSerialized] internal bool destroyed, destroyQueued;

        public virtual string name { get => m_Name; set => m_Name = value; }

        // A destroyed object equals null, as in the engine.
        static bool Same(Object a, Object b)
        {
            if (a is null) return b is null || b.destroyed;
            if (b is null) return a.destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator ==(Object a, Object b) => Same(a, b);
        public static bool operator !=(Object a, Object b) => !Same(a, b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => o is Object x ? Same(this, x) : o is null && destroyed;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// Unity hands out instance IDs that are unique among live objects. This stub uses the
        /// runtime's identity hash, which two different objects can share.
        /// </summary>
        public int GetInstanceID() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => destroyed ? "null" : $"{name} ({GetType().FullName})";

        /// <summary>Destroyed at the end of the frame (OnDisable/OnDestroy then).</summary>
        public static void Destroy(Object obj) => Engine.QueueDestroy(obj);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        /// <summary>Keeps the root of the object's tree across scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            if (g is null) return;
            g.transform.root.gameObject.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var x in Engine.Live<T>(false)) return x;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindAll<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object =>
            (T)Cloner.Clone(original, null, false, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)Cloner.Clone(original, parent, false, false, default, default);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Cloner.Clone(original, parent, worldPositionStays, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Cloner.Clone(original, null, false, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Cloner.Clone(original, parent, false, true, position, rotation);

        internal Object RawCopy() => (Object)MemberwiseClone();
    }

    /// <summary>
    /// Instantiate: copies the GameObject tree, then each component's fields (this class's and its
    /// bases', public and private; [NonSerialized] ones keep the new instance's own value).
    /// References to Objects inside the copied tree point at the copies, outside ones stay; arrays,
    /// List and Dictionary become new ones with mapped elements; [Serializable] classes and the
    /// stand-ins' own helper classes (UnityEvent, ...) are copied deeply; other framework collections
    /// and events keep the new instance's own (fresh) value; delegates on a copied Object are rebound
    /// to its copy; other plain classes are shared (shallow copy).
    /// </summary>
    static class Cloner
    {
        const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldStays, bool placed, Vector3 pos, Quaternion rot)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var root = original as GameObject ?? (original as Component)?.gameObject;
            if (root is null)
            {
                // Unity copies such an object through its serializer, so lists, arrays and
                // serializable class fields in the copy are new ones. MemberwiseClone leaves the
                // copy sharing every reference-type field with the original.
                var a = original.RawCopy();
                a.destroyed = a.destroyQueued = false;
                a.name = original.name + "(Clone)";
                return a;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject copy;
            Engine.hold++;
            try
            {
                copy = CopyTree(root, map, pairs);
                foreach (var (src, dst) in pairs) CopyFields(src, dst, map);
                copy.name = root.name + "(Clone)";
                Transform t = copy.transform, s = root.transform;
                if (placed)
                {
                    t.Attach(parent);
                    t.position = pos;
                    t.rotation = rot;
                }
                else if (parent != null && !worldStays) t.Attach(parent);
                else
                {
                    t.lp = s.position; t.lr = s.rotation; t.ls = s.lossyScale;
                    if (parent != null) t.SetParent(parent, true);
                }
            }
            finally { Engine.hold--; }
            Engine.Refresh(copy);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            g.activeSelfRaw = src.activeSelf;
            g.layer = src.layer;
            g.tag = src.tag;
            src.transform.CopyLocalTo(g.transform);
            map[src] = g;
            map[src.transform] = g.transform;
            foreach (var c in src.comps)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                g.comps.Add(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var ch in src.transform.children) CopyTree(ch.gameObject, map, pairs).transform.Attach(g.transform);
            return g;
        }

        static FieldInfo[] Fields(Type t)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(t, out var fs)) return fs;
                var list = new List<FieldInfo>();
                // Unity copies only public fields and those marked [SerializeField]. This stub
                // copies every instance field without [NonSerialized], private and readonly ones
                // included, so such a field's value reaches the copy here but not in Unity.
                for (var k = t; k != null && k != typeof(object); k = k.BaseType)
                    foreach (var f in k.GetFields(F))
                        if ((f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsLiteral) list.Add(f);
                return fieldCache[t] = list.ToArray();
            }
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, Map(f.GetValue(src), f.GetValue(dst), map));
        }

        static object Map(object v, object fresh, Dictionary<object, object> map)
        {
            switch (v)
            {
                case null: return null;
                case string _: return v;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Delegate d: return Rebind(d, map);
                case Type _: return v;
            }
            var t = v.GetType();
            if (t.IsValueType) return v;
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array a)
            {
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = n;
                for (int i = 0; i < a.Length; i++) n.SetValue(Map(a.GetValue(i), null, map), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                map[v] = n;
                foreach (var e in (IList)v) n.Add(Map(e, null, map));
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                // Unity does not serialize Dictionary fields, so its clone keeps the fresh value
                // from the new instance. This stub copies the entries, mapped, into a new
                // dictionary with the original's comparer.
                var n = (IDictionary)Activator.CreateInstance(t, t.GetProperty("Comparer").GetValue(v));
                map[v] = n;
                foreach (DictionaryEntry e in (IDictionary)v) n[Map(e.Key, null, map)] = Map(e.Value, null, map);
                return n;
            }
            if (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal))
                return v is IEnumerable ? fresh : v;
            if ((t.Attributes & TypeAttributes.Serializable) != 0 || t.Assembly == typeof(Object).Assembly)
            {
                object n;
                try { n = Activator.CreateInstance(t, true); }
                catch (MissingMethodException) { n = RuntimeHelpers.GetUninitializedObject(t); }
                map[v] = n;
                CopyFields(v, n, map);
                return n;
            }
            // Unity gives a field of a non-[Serializable] class the new instance's own value in
            // the clone. This stub hands the copy the very same object the original holds.
            return v;
        }

        static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            Delegate r = null;
            foreach (var x in d.GetInvocationList())
            {
                var y = x;
                if (x.Target is Object o && map.TryGetValue(o, out var m)) y = Delegate.CreateDelegate(x.GetType(), m, x.Method);
                r = Delegate.Combine(r, y);
            }
            return r;
        }
    }
}
