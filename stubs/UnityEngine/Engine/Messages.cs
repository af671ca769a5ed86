// Stand-in for the Unity player's message dispatch: finds Awake/Update/... (private ones too) by reflection and calls them.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;
using UnityEngine;

namespace UnityStandIn
{
    /// <summary>Calls Unity "magic" methods (Awake, OnEnable, OnTransformChildrenChanged, ...) on components, as the player does.</summary>
    public static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> s_Cache = new ConcurrentDictionary<(Type, string, int), MethodInfo>();

        /// <summary>The most derived method of that name taking argCount parameters (or null).</summary>
        public static MethodInfo Find(Type type, string name, int argCount)
        {
            return s_Cache.GetOrAdd((type, name, argCount), key =>
            {
                for (Type t = key.Item1; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                    foreach (var m in t.GetMethods(Flags))
                        if (m.Name == key.Item2 && m.GetParameters().Length == key.Item3 && !m.IsGenericMethodDefinition) return m;
                return null;
            });
        }

        public static bool Has(Component c, string name) => Find(c.GetType(), name, 0) != null;

        /// <summary>Calls a parameterless message; exceptions are logged, not thrown (as Unity does). An IEnumerator result runs as a coroutine.</summary>
        public static bool Send(Component c, string name)
        {
            MethodInfo m = Find(c.GetType(), name, 0);
            if (m == null) return false;
            CallLogged(c, m, null);
            return true;
        }

        /// <summary>Calls a one-argument message (OnApplicationPause(bool), ...).</summary>
        public static bool Send(Component c, string name, object arg)
        {
            MethodInfo m = Find(c.GetType(), name, 1);
            if (m == null) return false;
            CallLogged(c, m, new[] { arg });
            return true;
        }

        /// <summary>SendMessage semantics: a method with one parameter gets the value, else a parameterless one is called.</summary>
        internal static bool Invoke(MonoBehaviour c, string name, object value, bool logErrors)
        {
            MethodInfo m = Find(c.GetType(), name, 1);
            if (m != null && (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
            {
                CallLogged(c, m, new[] { value });
                return true;
            }
            m = Find(c.GetType(), name, 0);
            if (m == null) return false;
            CallLogged(c, m, null);
            return true;
        }

        internal static object InvokeForResult(MonoBehaviour c, string name, object value)
        {
            MethodInfo m = value != null ? Find(c.GetType(), name, 1) : null;
            if (m != null) return m.Invoke(c, new[] { value });
            m = Find(c.GetType(), name, 0);
            return m?.Invoke(c, null);
        }

        private static void CallLogged(Component c, MethodInfo m, object[] args)
        {
            object result;
            try { result = m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, c); return; }
            catch (Exception e) { Debug.LogException(e, c); return; }
            if (result is IEnumerator routine && c is MonoBehaviour mb && mb.gameObject != null && mb.gameObject.activeInHierarchy)
                Coroutines.Start(mb, routine, m.Name);
        }

        internal static Action MakeAction(Component c, string name)
        {
            MethodInfo m = Find(c.GetType(), name, 0);
            if (m == null) return null;
            if (m.ReturnType == typeof(void))
            {
                var a = (Action)Delegate.CreateDelegate(typeof(Action), c, m);
                return () => { try { a(); } catch (Exception e) { Debug.LogException(e, c); } };
            }
            return () => CallLogged(c, m, null);
        }
    }
}
