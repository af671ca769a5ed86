// Stand-in for the Unity player's coroutine scheduler and MonoBehaviour.Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandIn
{
    internal enum WaitKind { None, NextFrame, Seconds, EndOfFrame, FixedUpdate, Other }

    public static class Coroutines
    {
        private static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static int Count => s_All.Count;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
            c.stack.Push(routine);
            s_All.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in s_All.ToArray()) if (c.owner == (object)owner && ReferenceEquals(c.root, routine)) Finish(c);
        }
        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.owner, owner)) Finish(routine);
        }
        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (var c in s_All.ToArray()) if (ReferenceEquals(c.owner, owner) && c.methodName == methodName) Finish(c);
        }
        internal static void StopAll(MonoBehaviour owner)
        {
            for (int i = s_All.Count - 1; i >= 0; i--)
                if (i < s_All.Count && ReferenceEquals(s_All[i].owner, owner)) Finish(s_All[i]);
        }
        internal static void Clear() { foreach (var c in s_All.ToArray()) Finish(c); }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            c.stack.Clear();
            s_All.Remove(c);
        }

        /// <summary>Runs the coroutine until its next yield, then records what it waits for.</summary>
        private static void Step(Coroutine c)
        {
            while (c.stack.Count > 0 && !c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e, c.owner);
                    Finish(c);
                    return;
                }
                if (c.done) return;
                if (!moved) { c.stack.Pop(); continue; }
                object y = top.Current;
                c.readyFrame = Time.frameCount + 1;
                c.waitOn = null;
                switch (y)
                {
                    case null: c.kind = WaitKind.NextFrame; return;
                    case WaitForSeconds w: c.kind = WaitKind.Seconds; c.waitUntil = Time.time + w.m_Seconds; return;
                    case WaitForEndOfFrame _: c.kind = WaitKind.EndOfFrame; return;
                    case WaitForFixedUpdate _: c.kind = WaitKind.FixedUpdate; return;
                    case Coroutine other:
                        if (other.done) { c.kind = WaitKind.NextFrame; return; }
                        c.kind = WaitKind.Other; c.waitOn = other; return;
                    case AsyncOperation op:
                        c.kind = op.isDone ? WaitKind.NextFrame : WaitKind.Other; c.waitOn = op; return;
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        continue;
                    default: c.kind = WaitKind.NextFrame; return;
                }
            }
            if (!c.done) Finish(c);
        }

        private static bool OwnerAlive(Coroutine c)
        {
            MonoBehaviour o = c.owner;
            return !o.m_Destroyed && o.m_GameObject != null && o.m_GameObject.activeInHierarchy;
        }

        /// <summary>Resumes coroutines waiting on one phase of the frame.</summary>
        internal static void Resume(WaitKind phase)
        {
            if (s_All.Count == 0) return;
            foreach (var c in s_All.ToArray())
            {
                if (c.done) continue;
                if (!OwnerAlive(c)) { Finish(c); continue; }
                bool ready;
                switch (c.kind)
                {
                    case WaitKind.EndOfFrame: ready = phase == WaitKind.EndOfFrame; break;
                    case WaitKind.FixedUpdate: ready = phase == WaitKind.FixedUpdate && Time.frameCount >= c.readyFrame; break;
                    case WaitKind.NextFrame: ready = phase == WaitKind.NextFrame && Time.frameCount >= c.readyFrame; break;
                    case WaitKind.Seconds: ready = phase == WaitKind.NextFrame && Time.frameCount >= c.readyFrame && Time.time >= c.waitUntil; break;
                    case WaitKind.Other:
                        ready = phase == WaitKind.NextFrame && (c.waitOn is Coroutine co ? co.done : ((AsyncOperation)c.waitOn).isDone);
                        break;
                    default: ready = false; break;
                }
                if (ready) Step(c);
            }
        }
    }

    internal static class Invokes
    {
        private sealed class Entry { public MonoBehaviour owner; public string method; public float time; public float repeat; }
        private static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float delay, float repeat)
        {
            if (Messages.Find(owner.GetType(), method, 0) == null)
            {
                Debug.LogError($"Trying to Invoke method: {owner.GetType().Name}.{method} couldn't be called.");
                return;
            }
            s_Entries.Add(new Entry { owner = owner, method = method, time = Time.time + delay, repeat = repeat });
        }

        internal static void Cancel(MonoBehaviour owner, string method)
            => s_Entries.RemoveAll(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method));

        internal static bool IsInvoking(MonoBehaviour owner, string method)
            => s_Entries.Exists(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method));

        internal static void Clear() => s_Entries.Clear();

        internal static void Run()
        {
            if (s_Entries.Count == 0) return;
            foreach (var e in s_Entries.ToArray())
            {
                if (!s_Entries.Contains(e)) continue;
                if (e.owner.m_Destroyed) { s_Entries.Remove(e); continue; }
                if (Time.time < e.time || !e.owner.m_GameObject.activeInHierarchy) continue;
                if (e.repeat > 0f) e.time += e.repeat;
                else if (e.repeat == 0f) e.time = Time.time + Time.deltaTime * 0.5f;
                else s_Entries.Remove(e);
                Messages.Send(e.owner, e.method);
            }
        }
    }
}
