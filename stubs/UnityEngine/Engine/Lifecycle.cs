// Stand-in for the Unity player's component life cycle: Awake/OnEnable/Start/OnDisable/OnDestroy and hierarchy notifications.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandIn
{
    /// <summary>Per-MonoBehaviour life-cycle state kept by the stand-in player.</summary>
    public sealed class LifeState
    {
        internal bool awoken, enabledCalled, started, startQueued, destroyCalled, resolved;
        internal Action update, lateUpdate, fixedUpdate;
    }

    public static class Lifecycle
    {
        private static int s_Suspended;

        /// <summary>While suspended (Instantiate builds its copy), new components don't come alive until Resume.</summary>
        internal static void Suspend() => s_Suspended++;
        internal static void Resume() => s_Suspended--;

        public static bool IsAwake(Behaviour b) => !(b is MonoBehaviour mb) || mb.m_Life.awoken;

        internal static void ComponentAdded(Component c)
        {
            if (s_Suspended > 0) return;
            if (c is MonoBehaviour mb && mb.m_GameObject.activeInHierarchy) Activate(mb);
        }

        private static void Activate(MonoBehaviour mb)
        {
            LifeState s = mb.m_Life;
            if (!s.awoken)
            {
                s.awoken = true;
                Engine.RegisterBehaviour(mb);
                Messages.Send(mb, "Awake");
                if (mb.m_Destroyed) return;
            }
            if (mb.m_Enabled && !s.enabledCalled && mb.m_GameObject.activeInHierarchy)
            {
                s.enabledCalled = true;
                Messages.Send(mb, "OnEnable");
                if (!s.started && !s.startQueued) { s.startQueued = true; Engine.QueueStart(mb); }
            }
        }

        private static void Deactivate(MonoBehaviour mb, bool hierarchyInactive)
        {
            LifeState s = mb.m_Life;
            if (s.enabledCalled)
            {
                s.enabledCalled = false;
                Messages.Send(mb, "OnDisable");
            }
            if (hierarchyInactive) { Coroutines.StopAll(mb); }
        }

        /// <summary>Brings a behaviour in line with its enabled flag and its object's activeInHierarchy.</summary>
        public static void RefreshComponent(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb.m_Destroyed || s_Suspended > 0) return;
            bool active = mb.m_GameObject.activeInHierarchy;
            if (active && mb.m_Enabled) Activate(mb);
            else if (active && !mb.m_Life.awoken) Activate(mb);
            else Deactivate(mb, !active);
        }

        /// <summary>After SetActive / reparenting: every behaviour below go gets Awake/OnEnable or OnDisable as its state now asks.</summary>
        public static void RefreshHierarchy(GameObject go)
        {
            if (s_Suspended > 0 || go.m_Destroyed) return;
            bool active = go.activeInHierarchy;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                if (active) Activate(mb);
                else Deactivate(mb, true);
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
                if (!child.m_Destroyed) RefreshHierarchy(child.m_GameObject);
        }

        internal static void ParentChanged(Transform t, Transform oldParent, Transform newParent)
        {
            RefreshHierarchy(t.m_GameObject);
            BroadcastAlive(t, "OnTransformParentChanged");
            if (oldParent != null) ChildrenChanged(oldParent);
            if (newParent != null) ChildrenChanged(newParent);
        }

        internal static void ChildrenChanged(Transform parent) => SendAlive(parent.m_GameObject, "OnTransformChildrenChanged");

        internal static void RectTransformDimensionsChanged(RectTransform rt)
        {
            if (s_Suspended > 0 || rt.m_GameObject == null) return;
            BroadcastAlive(rt, "OnRectTransformDimensionsChange");
        }

        /// <summary>Sends a parameterless message to the awake, enabled behaviours of one object.</summary>
        public static void SendAlive(GameObject go, string message)
        {
            if (s_Suspended > 0 || go == null || go.m_Destroyed) return;
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_Life.enabledCalled) Messages.Send(mb, message);
        }

        /// <summary>Sends a parameterless message to the awake, enabled behaviours of an object and everything below it.</summary>
        public static void BroadcastAlive(Transform t, string message)
        {
            if (s_Suspended > 0) return;
            SendAlive(t.m_GameObject, message);
            foreach (var ch in t.m_Children.ToArray()) BroadcastAlive(ch, message);
        }

        internal static IEnumerable<Component> ComponentsInChildren(GameObject go, Type type, bool includeInactive)
        {
            if (go == null || go.m_Destroyed) yield break;
            if (!includeInactive && !go.activeInHierarchy) yield break;
            foreach (var c in go.m_Components.ToArray())
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            foreach (var ch in go.m_Transform.m_Children.ToArray())
                foreach (var c in ComponentsInChildren(ch.m_GameObject, type, includeInactive)) yield return c;
        }

        internal static IEnumerable<Component> ComponentsInParent(GameObject go, Type type, bool includeInactive)
        {
            for (Transform t = go?.m_Transform; t != null; t = t.m_Parent)
            {
                GameObject g = t.m_GameObject;
                if (!includeInactive && !g.activeInHierarchy) continue;
                foreach (var c in g.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void ResolveUpdates(MonoBehaviour mb)
        {
            LifeState s = mb.m_Life;
            if (s.resolved) return;
            s.resolved = true;
            s.update = Messages.MakeAction(mb, "Update");
            s.lateUpdate = Messages.MakeAction(mb, "LateUpdate");
            s.fixedUpdate = Messages.MakeAction(mb, "FixedUpdate");
        }

        internal static void RunStart(MonoBehaviour mb)
        {
            LifeState s = mb.m_Life;
            s.startQueued = false;
            if (s.started || mb.m_Destroyed || !s.enabledCalled) return;
            s.started = true;
            Messages.Send(mb, "Start");
        }

        // ---- destruction ----
        internal static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.m_Life.enabledCalled) { mb.m_Life.enabledCalled = false; Messages.Send(mb, "OnDisable"); }
                if (mb.m_Life.awoken && !mb.m_Life.destroyCalled) { mb.m_Life.destroyCalled = true; Messages.Send(mb, "OnDestroy"); }
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb, null);
                Engine.UnregisterBehaviour(mb);
            }
            c.m_Destroyed = true;
            c.m_GameObject?.m_Components.Remove(c);
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed) return;
            DisableTree(go);
            DestroyTree(go);
            Transform t = go.m_Transform;
            if (t.m_Parent != null)
            {
                Transform p = t.m_Parent;
                p.m_Children.Remove(t);
                t.m_Parent = null;
                ChildrenChanged(p);
            }
        }

        private static void DisableTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_Life.enabledCalled) { mb.m_Life.enabledCalled = false; Messages.Send(mb, "OnDisable"); }
            foreach (var ch in go.m_Transform.m_Children.ToArray()) if (!ch.m_GameObject.m_Destroyed) DisableTree(ch.m_GameObject);
        }

        private static void DestroyTree(GameObject go)
        {
            if (go.m_Destroyed || go.m_Destroying) return;
            go.m_Destroying = true;
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    if (mb.m_Life.awoken && !mb.m_Life.destroyCalled) { mb.m_Life.destroyCalled = true; Messages.Send(mb, "OnDestroy"); }
                    Coroutines.StopAll(mb);
                    Invokes.Cancel(mb, null);
                    Engine.UnregisterBehaviour(mb);
                }
            }
            foreach (var ch in go.m_Transform.m_Children.ToArray()) DestroyTree(ch.m_GameObject);
            foreach (var c in go.m_Components) c.m_Destroyed = true;
            go.m_Destroyed = true;
            Engine.UnregisterGameObject(go);
        }
    }
}
