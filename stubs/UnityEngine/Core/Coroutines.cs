// Stand-in for the Unity engine: coroutines and yield instructions (Coroutine, WaitForSeconds, WaitUntil, AsyncOperation...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    /// <summary>
    /// Unity's AsyncOperation also has a completed event and a priority, but neither exists here,
    /// so nothing is notified when Complete runs.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        float m_Progress;
        bool m_IsDone;
        public virtual bool isDone => m_IsDone;
        public virtual float progress => m_Progress;
        public bool allowSceneActivation { get; set; } = true;
        protected internal void SetProgress(float value) => m_Progress = value;
        protected internal void Complete()
        {
            if (m_IsDone) return;
            m_IsDone = true; m_Progress = 1f;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> s_All = new List<Coroutine>();
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_Method;
        readonly List<IEnumerator> m_Stack = new List<IEnumerator>();
        object m_Wait;
        float m_Until;
        int m_Frame;
        bool m_AtEnd;
        internal bool m_Done;

        Coroutine() { }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            var c = new Coroutine { m_Owner = owner, m_Root = routine, m_Method = method };
            c.m_Stack.Add(routine);
            s_All.Add(c);
            owner.m_Routines.Add(c);
            c.Step();
            return c;
        }

        internal void Stop()
        {
            m_Done = true;
            m_Owner.m_Routines.Remove(this);
        }

        void Step()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack[m_Stack.Count - 1];
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (m_Done) return;
                if (!moved)
                {
                    m_Stack.RemoveAt(m_Stack.Count - 1);
                    if (m_Stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator e2) { m_Stack.Add(e2); continue; }
                m_Wait = y;
                m_Frame = Time.frameCount;
                m_AtEnd = EngineLoop.s_EndOfFrame;
                if (y is WaitForSeconds w) m_Until = Time.time + w.m_Seconds;
                return;
            }
        }

        bool Ready(bool endOfFrame)
        {
            if (m_Wait is WaitForEndOfFrame) return endOfFrame && (m_Frame < Time.frameCount || !m_AtEnd);
            if (endOfFrame || m_Frame >= Time.frameCount) return false;
            switch (m_Wait)
            {
                case WaitForSeconds _: return Time.time >= m_Until;
                case Coroutine c: return c.m_Done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal static void RunAll(bool endOfFrame)
        {
            int n = s_All.Count;
            for (int i = 0; i < n && i < s_All.Count; i++)
            {
                Coroutine c = s_All[i];
                if (c.m_Done) continue;
                if (c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.activeInHierarchy) { c.Stop(); continue; }
                if (c.Ready(endOfFrame)) c.Step();
            }
            s_All.RemoveAll(c => c.m_Done);
        }
    }
}
