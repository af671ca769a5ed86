/*
 * Calls an instance method by name on an object through a delegate of the requested Action shape.
 * When the method is missing or its signature does not fit, the failure goes to Trace.Error and
 * the call is skipped.
 */
namespace Melvezo {
  using System;
  using System.Reflection;
  using System.Runtime.CompilerServices;

  public class Invoke {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void CallAction(object obj, string name) {
      Action action = Invoke.GetMethod<Action>(obj, name);
      if (action == null)
        return;
      action();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void CallAction<T1>(object obj, string name, T1 arg1) {
      Action<T1> action = Invoke.GetMethod<Action<T1>>(obj, name);
      if (action == null)
        return;
      action(arg1);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void CallAction<T1, T2>(object obj, string name, T1 arg1, T2 arg2) {
      Action<T1, T2> action = Invoke.GetMethod<Action<T1, T2>>(obj, name);
      if (action == null)
        return;
      action(arg1, arg2);
    }

    /// <summary>
    /// Searches only instance methods, public or not, so static methods are never found. An
    /// overloaded name makes GetMethod throw AmbiguousMatchException, which is not caught. Passing
    /// false to CreateDelegate yields null on a signature mismatch instead of an exception.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static T GetMethod<T>(object obj, string name) where T : class {
      Type type = obj.GetType();
      MethodInfo method = type.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
      if (method == (MethodInfo) null) {
        Trace.Error("Invoke.GetMethod(): No such method: " + type.Name + "." + name + "()");
        return default;
      }
      
      T result = Delegate.CreateDelegate(typeof (T), obj, method, false) as T;
      if ((object) result == null) {
        Trace.Error("Invoke.GetMethod(): Signature Invalid: " + type.Name + "." + name + "()");
        return default;
      }
      
      return result;
    }
  }
}
