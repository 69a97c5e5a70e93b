// Stand-in for the Unity engine: Instantiate's deep copy (tree, serialized fields, remapped references, rebound delegates).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> s_Serialized = new Dictionary<Type, FieldInfo[]>(), s_All = new Dictionary<Type, FieldInfo[]>();
        static readonly FieldInfo s_Enabled = typeof(Behaviour).GetField(nameof(Behaviour.m_Enabled), Declared);

        static readonly Dictionary<Type, bool> s_Plain = new Dictionary<Type, bool>();
        static bool IsEngine(Assembly a) => a == typeof(Object).Assembly || a.GetName().Name == "Plugins";
        static bool IsSystem(Assembly a) { string n = a.GetName().Name; return n.StartsWith("System") || n == "mscorlib" || n == "netstandard"; }
        static bool Cloneable(Type t) => IsEngine(t.Assembly) || t.IsSerializable && !IsSystem(t.Assembly);
        // A value type holding no references: copying the value copies it all.
        static bool Plain(Type t)
        {
            if (t.IsPrimitive || t.IsEnum) return true;
            if (!t.IsValueType) return false;
            if (s_Plain.TryGetValue(t, out bool p)) return p;
            s_Plain[t] = true;
            return s_Plain[t] = Array.TrueForAll(t.GetFields(Declared), f => Plain(f.FieldType));
        }
        static bool IsEngineBase(Type t) => t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Transform) || t == typeof(Object) || t == typeof(object);

        internal static Object Instantiate(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            // Only a GameObject or a Component is resolved to a tree here. For any other Object,
            // src stays null and CloneTree fails, whereas Unity's Instantiate also copies other
            // Objects, such as ScriptableObjects.
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            var pairs = new List<(Component from, Component to)>();
            GameObject copy = CloneTree(src, map, pairs);
            copy.name = src.name + "(Clone)";
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            Transform t = copy.transform, st = src.transform;
            if (parent != null) t.SetParentRaw(parent);
            else { t.m_LocalPosition = st.position; t.m_LocalRotation = st.rotation; }
            EngineLoop.SyncTree(copy);
            return map[original] as Object;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            Transform st = src.transform;
            var g = new GameObject(src.name, st.GetType(), true) { layer = src.layer, tag = src.tag };
            g.m_Active = src.m_Active;
            Transform t = g.transform;
            map[src] = g; map[st] = t;
            t.m_LocalPosition = st.m_LocalPosition; t.m_LocalRotation = st.m_LocalRotation; t.m_LocalScale = st.m_LocalScale;
            pairs.Add((st, t));
            foreach (Component c in src.m_Components)
            {
                if (c == st || c.m_Destroyed) continue;
                Component n = g.Attach((Component)Activator.CreateInstance(c.GetType(), true));
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (Transform child in st.m_Children)
                if (!child.m_Destroyed) CloneTree(child.m_GameObject, map, pairs).transform.SetParentRaw(t);
            return g;
        }

        static FieldInfo[] SerializedFields(Component component)
        {
            Type type = component.GetType();
            if (!s_Serialized.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; !IsEngineBase(t); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Declared))
                        if (IsEngine(t.Assembly) || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly && Serializable(f.FieldType))
                            list.Add(f);
                if (component is Behaviour) list.Add(s_Enabled);
                s_Serialized[type] = fields = list.ToArray();
            }
            return fields;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(from)) f.SetValue(to, Copy(f.GetValue(from), map));
        }

        /// <summary>Unity's serialiser leaves a script's serialised strings, arrays and lists empty, never null.</summary>
        internal static void SerializerDefaults(Component component)
        {
            if (IsEngine(component.GetType().Assembly)) return;
            foreach (FieldInfo f in SerializedFields(component))
            {
                if (f.GetValue(component) != null) continue;
                if (f.FieldType == typeof(string)) f.SetValue(component, "");
                else if (f.FieldType.IsArray) f.SetValue(component, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(component, Activator.CreateInstance(f.FieldType));
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            // Nesting is accepted here, so a List of Lists or a jagged array counts as serialised
            // and is copied, whereas Unity's serialiser skips nested arrays and lists.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return !typeof(Delegate).IsAssignableFrom(t) && Cloneable(t);
        }

        /// <summary>
        /// Inside a nested object, every instance field is copied, including private fields,
        /// NonSerialized fields and delegates. The map also makes two references to one object
        /// point at one copy. Unity copies only the serialised fields of a nested class and copies
        /// each one by value, so shared references there become separate copies.
        /// </summary>
        static void CopyAll(object from, object to, Type type, Dictionary<object, object> map)
        {
            if (!s_All.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType) list.AddRange(t.GetFields(Declared));
                s_All[type] = fields = list.ToArray();
            }
            foreach (FieldInfo f in fields) f.SetValue(to, Copy(f.GetValue(from), map));
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string) return v;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (Plain(t)) return v;
            if (v is Delegate d) return Rebind(d, map);
            if (t.IsValueType)
            {
                if (!Cloneable(t)) return v;
                object box = RuntimeHelpers.GetUninitializedObject(t);
                CopyAll(v, box, t, map);
                return box;
            }
            if (map.TryGetValue(v, out object done)) return done;
            if (v is Array a)
            {
                Array na = (Array)a.Clone();
                map[v] = na;
                if (!Plain(t.GetElementType())) for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object e in (IList)v) nl.Add(Copy(e, map));
                return nl;
            }
            if (!Cloneable(t)) return v;
            object c = RuntimeHelpers.GetUninitializedObject(t);
            map[v] = c;
            CopyAll(v, c, t, map);
            return c;
        }

        static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            Delegate[] list = d.GetInvocationList();
            if (list.Length > 1) { var r = new Delegate[list.Length]; for (int i = 0; i < r.Length; i++) r[i] = Rebind(list[i], map); return Delegate.Combine(r); }
            object target = Retarget(d.Target, map);
            return target == d.Target ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method);
        }

        // A listener's target: an Object of the copied tree becomes its copy; a lambda's closure is copied when it captured one.
        static object Retarget(object target, Dictionary<object, object> map)
        {
            if (target == null) return null;
            if (target is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = target.GetType();
            if (!t.IsDefined(typeof(CompilerGeneratedAttribute)) || !t.Name.Contains("DisplayClass")) return target;
            if (map.TryGetValue(target, out object done)) return done;
            FieldInfo[] fields = t.GetFields(Declared);
            var values = new object[fields.Length];
            bool changed = false;
            for (int i = 0; i < fields.Length; i++)
            {
                object v = fields[i].GetValue(target);
                values[i] = v is Object || v != null && v.GetType().IsDefined(typeof(CompilerGeneratedAttribute)) ? Retarget(v, map) : v;
                changed |= values[i] != v;
            }
            if (!changed) return target;
            object c = RuntimeHelpers.GetUninitializedObject(t);
            for (int i = 0; i < fields.Length; i++) fields[i].SetValue(c, values[i]);
            return map[target] = c;
        }
    }
}
