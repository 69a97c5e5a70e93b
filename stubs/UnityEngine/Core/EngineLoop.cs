// Stand-in for the Unity engine: the player loop (lifecycle messages, frames, destruction) driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static bool QuitRequested { get; internal set; }
        public static GameObject PointerTarget { get; set; }
        public static IEnumerable<GameObject> RootObjects => gameObjects.Where(g => !g.m_Destroyed && g.transform.m_Parent == null).ToList();

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static Assembly[] s_Game = new Assembly[0];
        internal static int s_Defer;
        internal static bool s_EndOfFrame, s_InFrame, s_QuitSent;
        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static readonly List<(Object obj, float time)> s_DestroyQueue = new List<(Object, float)>();

        /// <summary>
        /// Only these messages are looked up. Unity also sends FixedUpdate, physics and collision
        /// callbacks, OnApplicationPause and OnApplicationFocus among others, and none of them ever
        /// runs here.
        /// </summary>
        sealed class Messages { public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationQuit; }
        static readonly Dictionary<Type, Messages> s_Messages = new Dictionary<Type, Messages>();
        static Messages Msg(MonoBehaviour mb)
        {
            Type type = mb.GetType();
            if (s_Messages.TryGetValue(type, out Messages m)) return m;
            MethodInfo F(string n)
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo mi = t.GetMethod(n, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (mi != null) return mi;
                }
                return null;
            }
            m = new Messages { Awake = F("Awake"), OnEnable = F("OnEnable"), Start = F("Start"), Update = F("Update"), LateUpdate = F("LateUpdate"),
                OnGUI = F("OnGUI"), OnDisable = F("OnDisable"), OnDestroy = F("OnDestroy"), OnApplicationQuit = F("OnApplicationQuit") };
            return s_Messages[type] = m;
        }
        static object Send(MonoBehaviour mb, MethodInfo m)
        {
            if (m == null) return null;
            try { return m.Invoke(mb, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        // Brings a behaviour's Awake/OnEnable/OnDisable state in line with its enabled flag and activation.
        internal static void Sync(MonoBehaviour mb)
        {
            if (s_Defer > 0 || mb.m_Destroyed) return;
            bool active = mb.m_GameObject.activeInHierarchy;
            if (active && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, Msg(mb).Awake);
                if (mb.m_Destroyed) return;
                active = mb.m_GameObject.activeInHierarchy;
            }
            bool on = active && mb.m_Enabled;
            if (on && !mb.m_OnEnabled)
            {
                mb.m_OnEnabled = true;
                if (!mb.m_Started && !mb.m_StartQueued) { mb.m_StartQueued = true; s_StartQueue.Add(mb); }
                Send(mb, Msg(mb).OnEnable);
            }
            else if (!on && mb.m_OnEnabled)
            {
                mb.m_OnEnabled = false;
                Send(mb, Msg(mb).OnDisable);
            }
            if (!mb.m_GameObject.activeInHierarchy && mb.m_Routines.Count > 0) mb.StopAllCoroutines();
        }
        internal static void SyncTree(GameObject go)
        {
            if (s_Defer > 0) return;
            foreach (Component c in go.m_Components.ToArray()) if (c is MonoBehaviour mb) Sync(mb);
            foreach (Transform t in go.transform.m_Children.ToArray()) SyncTree(t.m_GameObject);
        }
        internal static void SyncAll() { foreach (MonoBehaviour mb in behaviours.ToArray()) Sync(mb); }

        internal static void QueueDestroy(Object obj, float t) => s_DestroyQueue.Add((obj, Time.time + t));
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                DestroyTree(go);
                Transform t = go.transform;
                if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
                if (PointerTarget == go) PointerTarget = null;
            }
            else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
            else if (obj is Component c) { DestroyComponent(c); c.m_GameObject.m_Components.Remove(c); }
            else obj.m_Destroyed = true;
        }
        static void DestroyTree(GameObject go)
        {
            foreach (Transform t in go.transform.m_Children.ToArray()) DestroyTree(t.m_GameObject);
            // As in Unity, the object and its components are still alive in their OnDestroy.
            Component[] all = go.m_Components.ToArray();
            foreach (Component c in all) DestroyComponent(c, false);
            foreach (Component c in all) c.m_Destroyed = true;
            go.m_Destroyed = true;
        }
        static void DestroyComponent(Component c, bool mark = true)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.m_OnEnabled) { mb.m_OnEnabled = false; Send(mb, Msg(mb).OnDisable); }
                mb.StopAllCoroutines();
                if (mb.m_Awoken) Send(mb, Msg(mb).OnDestroy);
            }
            if (mark) c.m_Destroyed = true;
        }

        public static void Boot(params Assembly[] game)
        {
            s_Game = game;
            var methods = new List<(RuntimeInitializeLoadType when, MethodInfo m)>();
            foreach (Assembly a in game)
                foreach (Type t in a.GetTypes())
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is RuntimeInitializeOnLoadMethodAttribute r) methods.Add((r.loadType, m));
            void Run(Func<RuntimeInitializeLoadType, bool> which)
            {
                foreach (var (when, m) in methods.Where(x => which(x.when)).OrderBy(x => x.when == RuntimeInitializeLoadType.BeforeSceneLoad ? 1 : 0))
                    try { m.Invoke(null, null); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
            Run(w => w != RuntimeInitializeLoadType.AfterSceneLoad);
            SceneManager.LoadNow(0);
            Run(w => w == RuntimeInitializeLoadType.AfterSceneLoad);
        }

        public static void Frame(float deltaTime)
        {
            s_InFrame = true;
            Time.Advance(deltaTime);
            Input.BeginFrame();
            SceneManager.Process();
            while (s_StartQueue.Count > 0)
            {
                MonoBehaviour[] starts = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (MonoBehaviour mb in starts)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Destroyed || mb.m_Started || !mb.isActiveAndEnabled) continue;
                    mb.m_Started = true;
                    if (Send(mb, Msg(mb).Start) is IEnumerator e && mb.m_GameObject.activeInHierarchy) Coroutine.Start(mb, e, null);
                }
            }
            Call(m => m.Update);
            Coroutine.RunAll(false);
            Call(m => m.LateUpdate);
            // OnGUI runs once a frame here, while Unity calls it once for each GUI event, which is
            // at least a layout pass and a repaint pass.
            Call(m => m.OnGUI);
            s_EndOfFrame = true;
            Coroutine.RunAll(true);
            s_EndOfFrame = false;
            float now = Time.time;
            foreach (var d in s_DestroyQueue.ToArray())
                if (d.time <= now) { s_DestroyQueue.Remove(d); if (!d.obj.m_Destroyed) DestroyNow(d.obj); }
            gameObjects.RemoveAll(g => g.m_Destroyed);
            behaviours.RemoveAll(b => b.m_Destroyed);
            Input.EndFrame();
            s_InFrame = false;
            if (QuitRequested) SendQuit();
        }
        static void Call(Func<Messages, MethodInfo> which)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_Started || !mb.m_Enabled) continue;
                MethodInfo m = which(Msg(mb));
                if (m != null && mb.m_GameObject.activeInHierarchy) Send(mb, m);
            }
        }
        public static void Quit() { QuitRequested = true; SendQuit(); }
        internal static void SendQuit()
        {
            if (s_QuitSent) return;
            s_QuitSent = true;
            // Only OnApplicationQuit is sent here. After it, Unity also disables and destroys the
            // remaining objects, calling their OnDisable and OnDestroy, which this method does not
            // do.
            foreach (MonoBehaviour mb in behaviours.ToArray()) if (!mb.m_Destroyed && mb.m_Awoken) Send(mb, Msg(mb).OnApplicationQuit);
        }

        public static void Reset()
        {
            foreach (GameObject g in gameObjects) { g.m_Destroyed = true; foreach (Component c in g.m_Components) c.m_Destroyed = true; }
            gameObjects.Clear(); behaviours.Clear(); s_StartQueue.Clear(); s_DestroyQueue.Clear(); Coroutine.s_All.Clear();
            s_Defer = 0; s_EndOfFrame = s_InFrame = s_QuitSent = false;
            QuitRequested = false; PointerTarget = null;
            SceneManager.Reset(); Time.Reset(); Input.Reset(); RenderState.Reset();
        }
    }
}
