// Stands in for Unity: coroutines, run once a frame after Update on simulated time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    // A running coroutine; yielding one waits for it. Yielding an IEnumerator runs it nested.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal string m_name;
        internal bool m_done;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        float m_wake;
        Coroutine m_waitFor;
        int m_frame;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var c = new Coroutine { m_owner = owner, m_name = name, m_frame = Time.frameCount };
            c.m_stack.Push(routine);
            Player.s_routines.Add(c);
            c.Step();
            return c;
        }

        // Called once a frame; runs until the next yield that waits.
        internal void Tick()
        {
            if (m_owner.m_destroyed || !m_owner.m_gameObject.activeInHierarchy) m_done = true;
            else if (m_frame != Time.frameCount) Step();
        }

        void Step()
        {
            while (!m_done)
            {
                if (m_waitFor != null && !m_waitFor.m_done) return;
                m_waitFor = null;
                // A wait counts as over once Time.time is within 0.0001 s of the wake time, so it
                // can end that much early, where Unity resumes only after the full time.
                if (m_wake > Time.time + 1e-4f) return;
                IEnumerator top = m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Player.Fail(e); m_done = true; return; }
                if (!more)
                {
                    m_stack.Pop();
                    m_done |= m_stack.Count == 0;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator inner) m_stack.Push(inner);
                else if (y is Coroutine co) m_waitFor = co;
                else if (y is WaitForSeconds w) { m_wake = Time.time + w.m_seconds; return; }
                else return;
            }
        }
    }
}
