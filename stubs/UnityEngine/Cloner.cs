// Stand-in for Unity's object cloning behind Object.Instantiate (not the engine): copies the hierarchy and every component field, remapping references that point inside the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static Object Clone(Object original, Transform parent, bool worldPositionStays = false)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneTree(go, parent, worldPositionStays, out _);
            if (original is Component c)
            {
                CloneTree(c.gameObject, parent, worldPositionStays, out var map);
                return map[c];
            }
            if (original is Material m) return new Material(m) { name = m.name + "(Clone)" };
            var copy = original.ShallowCopy();
            copy.m_Name = original.m_Name + "(Clone)";
            return copy;
        }

        static GameObject CloneTree(GameObject src, Transform parent, bool worldPositionStays, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            var created = new List<GameObject>();
            var root = Copy(src, map, pairs, created);
            foreach (var (s, d) in pairs) CopyFields(s, d, map);
            root.m_Name = src.m_Name + "(Clone)";
            if (parent != null)
            {
                root.m_Transform.m_Parent = parent;
                parent.m_Children.Add(root.m_Transform);
                if (worldPositionStays) root.m_Transform.position = src.m_Transform.position;
            }
            foreach (var g in created)
            {
                g.m_InScene = true;
                Host.Register(g);
                foreach (var comp in g.m_Components) if (comp is MonoBehaviour mb) Host.Register(mb);
            }
            Lifecycle.Sync(root);
            return root;
        }

        /// <summary>Creates the objects and empty components of the copy (out of the scene for now).</summary>
        static GameObject Copy(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs, List<GameObject> created, bool hidden = false)
        {
            var dst = new GameObject(src.m_Name, false) { m_ActiveSelf = src.m_ActiveSelf, layer = src.layer, tag = src.tag };
            if (!hidden) created.Add(dst);
            map[src] = dst;
            var st = src.m_Transform; var dt = dst.m_Transform;
            map[st] = dt;
            pairs.Add((st, dt));
            dt.m_LocalPosition = st.m_LocalPosition; dt.m_LocalRotation = st.m_LocalRotation; dt.m_LocalScale = st.m_LocalScale;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.Attach(n);
                if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var ch in src.m_Transform.m_Children)
            {
                if (ch.m_Destroyed) continue;
                var cd = Copy(ch.m_GameObject, map, pairs, created, hidden);
                cd.m_Transform.m_Parent = dt;
                dt.m_Children.Add(cd.m_Transform);
            }
            if (src.m_Hidden != null)
            {
                dst.m_Hidden = new List<GameObject>();
                foreach (var h in src.m_Hidden) dst.m_Hidden.Add(Copy(h, map, pairs, created, true));
            }
            return dst;
        }

        static bool IsCore(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            // Every instance field of each script class is copied, including private fields
            // without SerializeField and fields marked NonSerialized. Unity's Instantiate copies
            // only serialized fields, so in Unity the other fields keep the values that the new
            // object's field initializers give them.
            for (var t = src.GetType(); t != null && !IsCore(t); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    f.SetValue(dst, CopyValue(f.GetValue(src), f.GetValue(dst), map, 0));
        }

        /// <summary>The value the copy gets: references inside the copy remapped, events, arrays, lists and [Serializable] objects copied; other objects (dictionaries, delegates) stay as the new component made them.</summary>
        static object CopyValue(object v, object fresh, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is UnityEventBase e)
            {
                var ne = (UnityEventBase)Activator.CreateInstance(t, true);
                foreach (var p in e.m_PersistentCalls)
                    ne.m_PersistentCalls.Add(new PersistentCall { target = p.target != null && map.TryGetValue(p.target, out var pt) ? pt : p.target, methodName = p.methodName, argument = p.argument });
                return ne;
            }
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), null, map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) nl.Add(CopyValue(x, null, map, depth + 1));
                return nl;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate) && t.Namespace?.StartsWith("System") != true && depth < 8)
            {
                var n = fresh != null && fresh.GetType() == t ? fresh : Activator.CreateInstance(t, true);
                // Here too every field of the nested object is copied, not only the serialized
                // ones that Unity would copy.
                for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (var f in bt.GetFields(Fields)) f.SetValue(n, CopyValue(f.GetValue(v), f.GetValue(n), map, depth + 1));
                return n;
            }
            return fresh;
        }
    }

    public partial class Object
    {
        internal Object ShallowCopy()
        {
            var c = (Object)MemberwiseClone();
            c.m_InstanceId = ++s_NextId;
            return c;
        }
    }
}
