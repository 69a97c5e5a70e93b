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
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string tag) => this.tag == tag;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy
        {
            get { for (Transform t = transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_Active) return false; return true; }
        }
        public Scene scene => new Scene(transform.root.m_GameObject.m_Scene);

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
                foreach (Type t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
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
        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components) if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public Component[] GetComponents(Type type) => Collect(type, false, false, false, false).ToArray();
        public T[] GetComponents<T>() => Cast<T>(Collect(typeof(T), false, false, false, false));
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => First(Collect(type, true, false, includeInactive, true));
        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Collect(type, true, false, includeInactive, false).ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Cast<T>(Collect(typeof(T), true, false, includeInactive, false));
        public Component GetComponentInParent(Type type) => First(Collect(type, false, true, true, true));
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

        static Component First(List<Component> l) => l.Count > 0 ? l[0] : null;
        static T[] Cast<T>(List<Component> l) { var a = new T[l.Count]; for (int i = 0; i < a.Length; i++) a[i] = (T)(object)l[i]; return a; }
        List<Component> Collect(Type type, bool children, bool parents, bool includeInactive, bool first)
        {
            var list = new List<Component>();
            if (parents)
            {
                for (Transform t = transform; t != null && !(first && list.Count > 0); t = t.m_Parent)
                    if (includeInactive || t.m_GameObject.activeInHierarchy) Add(t.m_GameObject, type, list, first);
            }
            else if (!children) Add(this, type, list, first);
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
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) { GameObject[] a = FindGameObjectsWithTag(tag); return a.Length > 0 ? a[0] : null; }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject g in EngineLoop.gameObjects) if (!g.m_Destroyed && g.tag == tag && g.activeInHierarchy) list.Add(g);
            return list.ToArray();
        }
    }
}
