// Stand-in for the Unity engine: GameObject (components, activation, layer, tag, Find).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed partial class GameObject
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_Active = true;
        internal SceneData m_Scene;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, typeof(Transform), true) { }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, Type transformType, bool register)
        {
            m_Name = name;
            m_Scene = SceneManager.CurrentScene;
            EngineLoop.gameObjects.Add(this);
            Attach((Component)Activator.CreateInstance(transformType, true));
        }

        public Transform transform => (Transform)m_Components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any layer number is stored here, whereas Unity accepts only 0 to 31 and logs an error
        /// for other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when the tag is not defined
        /// in its tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => m_Active;
        public bool activeInHierarchy
        {
            get { for (Transform t = transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_Active) return false; return true; }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            EngineLoop.SyncTree(this);
        }

        internal Component Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb) EngineLoop.behaviours.Add(mb);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(transform is RectTransform)) transform.ReplaceBy((Transform)Activator.CreateInstance(typeof(RectTransform), true));
                return componentType.IsInstanceOfType(transform) ? transform : null;
            }
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            Component c = Attach((Component)Activator.CreateInstance(componentType, true));
            Cloner.SerializerDefaults(c);
            if (c is MonoBehaviour mb) EngineLoop.Sync(mb);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => Cast<T>(Collect(typeof(T), false, false, false));
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => First(Collect(type, true, includeInactive, true));
        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Cast<T>(Collect(typeof(T), true, includeInactive, false));

        static Component First(List<Component> l) => l.Count > 0 ? l[0] : null;
        static T[] Cast<T>(List<Component> l) { var a = new T[l.Count]; for (int i = 0; i < a.Length; i++) a[i] = (T)(object)l[i]; return a; }
        List<Component> Collect(Type type, bool children, bool includeInactive, bool first)
        {
            var list = new List<Component>();
            if (!children) Add(this, type, list, first);
            else if (includeInactive || activeInHierarchy) Walk(transform, type, list, includeInactive, first);
            return list;
        }
        static void Add(GameObject go, Type type, List<Component> list, bool first)
        {
            foreach (Component c in go.m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) { list.Add(c); if (first) return; }
        }
        static void Walk(Transform t, Type type, List<Component> list, bool includeInactive, bool first)
        {
            if (!includeInactive && !t.m_GameObject.m_Active) return;
            Add(t.m_GameObject, type, list, first);
            foreach (Transform c in t.m_Children) { if (first && list.Count > 0) return; Walk(c, type, list, includeInactive, first); }
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject root in EngineLoop.RootObjects)
            {
                if (!root.m_Active) continue;
                if (parts.Length > 1 || name.StartsWith("/"))
                {
                    if (root.name == parts[0]) { Transform t = FindActive(root.transform, parts, 1); if (t != null) return t.m_GameObject; }
                }
                else { GameObject g = Search(root.transform, name); if (g != null) return g; }
            }
            return null;
        }
        static Transform FindActive(Transform t, string[] parts, int i)
        {
            if (i == parts.Length) return t;
            foreach (Transform c in t.m_Children)
                if (c.m_GameObject.m_Active && !c.m_Destroyed && c.name == parts[i]) { Transform r = FindActive(c, parts, i + 1); if (r != null) return r; }
            return null;
        }
        static GameObject Search(Transform t, string name)
        {
            if (t.name == name) return t.m_GameObject;
            foreach (Transform c in t.m_Children)
                if (c.m_GameObject.m_Active && !c.m_Destroyed) { GameObject g = Search(c, name); if (g != null) return g; }
            return null;
        }
    }
}
