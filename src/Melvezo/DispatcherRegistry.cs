/*
 * Caches two things: for each class, the reflected methods marked with HandlerAttribute, and for
 * each message type, a factory that builds a HandlerGroup for that type. It also turns a reflected
 * method into a typed delegate. Class data is built lazily under classLockObj. A class's entry is
 * created after its base class's entry, starts with the base class's handlers, and then adds its
 * own declared methods, with an override replacing the base entry. Group factories sit under a
 * separate creatorLockObj and are filled either by Prepare<T> or on demand through reflection.
 * Cleanup empties both caches.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Melvezo
{
public class DispatcherRegistry
{
    /// <summary>
    /// One accepted handler method, whose MessageType is the type of its single parameter.
    /// </summary>
    public class HandlerInfo
    {
        public MethodInfo	MethodInfo;
        public Type			MessageType;
        public HandlerAttribute	Attribute;
    }

    public class ClassInfo
    {
        public Type Type;
        public Type ParentType;
        /// <summary>
        /// Inherited entries, copied from the parent's ClassInfo, come first, followed by this
        /// class's own handlers.
        /// </summary>
        public List<HandlerInfo> Handlers = new List<HandlerInfo>();
    }

    /// <summary>
    /// The private helpers marked [ Lock ] assume the caller already holds the lock that guards
    /// their dictionary.
    /// </summary>
    private static object					classLockObj = new object();
    private static Dictionary<Type, ClassInfo> classInfoes = new Dictionary<Type, ClassInfo>();

    private static object		creatorLockObj = new object();
    private static Dictionary<Type, Func<IHandlerGroup>> groupCreators = new Dictionary<Type, Func<IHandlerGroup>>();

    //============================================================
    // public
    //============================================================
    #region Public

    [MethodImpl(MethodImplOptions.NoInlining)]
    // [ MainThread ]
    public static void Initialize()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    // [ AnyThread ]
    public static void Cleanup()
    {
        // Each cache is cleared under its own lock, one after the other rather than nested.
        lock (classLockObj)
        {
            classInfoes.Clear();
        }
        lock (creatorLockObj)
        {
            groupCreators.Clear();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    // [ AnyThread ] ClassLock
    public static ClassInfo GetClassInfo(Type t)
    {
        lock (classLockObj)
        {
            // The lock is held across the whole recursive build, so a class and its base classes
            // are each created and added once.
            return GetOrCreateClassInfo(t);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    // [ AnyThread ] Lock
    public static Func<IHandlerGroup> GetHandlerGroupCreator(Type t)
    {
        lock (creatorLockObj)
        {
            return DoGetHandlerGroupCreator(t);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    // [ AnyThread ] Lock
    public static void Prepare<T>() 
        where T : MessageBase
    {
        lock (creatorLockObj)
        {
            var key = typeof(T);
            // A creator that already exists, whether from an earlier Prepare or from the
            // reflection path, is kept. Only a missing key is added, so Add never sees a
            // duplicate.
            var creator = groupCreators.GetOrDefault(key);
            if (null == creator)
            {
                creator = () =>
                {
                    // A direct generic construction, which needs none of the constructor lookup
                    // that DoGetHandlerGroupCreator uses.
                    return new HandlerGroup<T>();
                };
                groupCreators.Add(key, creator);
            }
        }
        // This call runs after creatorLockObj has been released.
        HandlerTypeStorage.Prepare<T>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Delegate CreateHandler(object obj, MethodInfo methodInfo)
    {
        var parameters = methodInfo.GetParameters();
        // Methods with zero or several parameters give null. Otherwise the message type is taken
        // from the sole parameter.
        if (1 == parameters.Length)
        {
            var type = parameters[0].ParameterType;
            return CreateHandler(obj, methodInfo, type);
        }

        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Delegate CreateHandler(object obj, MethodInfo methodInfo, Type msgType)
    {
        var returnType = methodInfo.ReturnType;
        // Three shapes are built: bool maps to Func<T,bool>, IEnumerator to Func<T,IEnumerator>,
        // and void to Action<T>. Any other return type gives null, and with throwOnBindFailure
        // false, a signature that fails to bind also gives null instead of throwing.
        if (returnType == typeof(bool))
        {
            var delegateType = typeof(Func<,>).MakeGenericType(msgType, typeof(bool));

            // A non-null obj becomes the delegate's target. A null obj uses the overload without a
            // target, which is the one for static methods.
            return null != obj 
                ? Delegate.CreateDelegate(delegateType, obj, methodInfo, false)
                : Delegate.CreateDelegate(delegateType, methodInfo, false) ;            
        }
        
        if (methodInfo.ReturnType == typeof(System.Collections.IEnumerator))
        {
            var delegateType = typeof(Func<,>).MakeGenericType(msgType, typeof(System.Collections.IEnumerator));
            return null == obj 
                ? Delegate.CreateDelegate(delegateType, methodInfo, false)
                : Delegate.CreateDelegate(delegateType, obj, methodInfo, false) ;
        }
        
        if (methodInfo.ReturnType == typeof(void))
        {
            var delegateType = typeof(Action<>).MakeGenericType(msgType);

            return null != obj 
                ? Delegate.CreateDelegate(delegateType, obj, methodInfo, false)
                : Delegate.CreateDelegate(delegateType, methodInfo, false) ;
        }

        return null;
    }

    #endregion Public

    //============================================================
    // private
    //============================================================
    #region Private

    [MethodImpl(MethodImplOptions.NoInlining)]
    // [ Lock ] classLockObj
    private static ClassInfo GetOrCreateClassInfo(Type t)
    {
        // A cache hit is returned as is. Otherwise CreateClassInfo builds the entry and adds it to
        // the cache.
        return classInfoes.GetOrDefault(t) ?? CreateClassInfo(t);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    // [ Lock ] classLockObj
    private static ClassInfo CreateClassInfo(Type type)
    {
        var baseType = type.BaseType;
        // Recursion stops at a direct subclass of object, so for C : B : A the entries are built
        // as A, then B, then C.
        ClassInfo parentInfo = baseType == typeof(object) ? null : GetOrCreateClassInfo(baseType);

        var classInfo = new ClassInfo();
        classInfo.Type = type;
        classInfo.ParentType = baseType;

        if (null != parentInfo)
        {
            // The parent's entries are copied into this class's own list, so removals in
            // AddHandler leave the parent's list untouched.
            classInfo.Handlers.AddRange(parentInfo.Handlers);
        }
        InspectHandler(classInfo);
        classInfoes.Add(classInfo.Type, classInfo);
        return classInfo;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    // [ Lock ] classLockObj
    private static void InspectHandler(ClassInfo classInfo)
    {
        // DeclaredOnly keeps inherited methods out, since they already arrived through the
        // parent's copied list.
        var methods = classInfo.Type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);

        for (int index = 0; index < methods.Length; index++)
        {
            var method = methods[index];
            // Methods without HandlerAttribute are skipped, and so are methods that also carry
            // FSMAttribute.
            var attr = method.GetAttribute<HandlerAttribute>(true);
            if (null == attr)
            {
                continue;
            }

            var fsmAttr = method.GetAttribute<FSMAttribute>(false);
            if (null != fsmAttr)
            {
                continue;
            }
            
            // A bad signature is logged inside ParseMessageType and skipped rather than thrown.
            var msgType = ParseMessageType(method, attr);
            if (null == msgType)
            {
                continue;
            }

            var info = new HandlerInfo
            {
                MethodInfo = method,
                Attribute = attr,
                MessageType = msgType,
            };
            AddHandler(classInfo, info);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    // [ Lock ] classLockObj
    static private void AddHandler(ClassInfo classInfo, HandlerInfo newHandler)
    {
        // Virtual methods are matched through GetBaseDefinition, so an override removes the
        // inherited entry and is then appended at the end. A non-virtual method with the same name
        // stays beside the base class's entry.
        if (newHandler.MethodInfo.IsVirtual)
        {
            for (int i = 0; i < classInfo.Handlers.Count; ++i)
            {
                var old = classInfo.Handlers[i];
                if (old.MethodInfo.GetBaseDefinition() == newHandler.MethodInfo.GetBaseDefinition())
                {
                    classInfo.Handlers.RemoveAt(i);
                    break;
                }
            }
        }
        classInfo.Handlers.Add(newHandler);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    // [ Anythread ]
    private static Type ParseMessageType(MethodInfo methodInfo, HandlerAttribute attr)
    {
        var parameters = methodInfo.GetParameters();
        if (parameters.Length != 1)
        {
            UnityEngine.Debug.LogError("Dispatcher.ParseMessageType(): Only 1 Parameter Required: " + methodInfo.DumpString());
            return null;
        }

        Type paramType = parameters[0].ParameterType;
        // IsSubclassOf is strict, so a parameter typed as MessageCore itself is rejected.
        if (paramType.IsSubclassOf(typeof(MessageCore)) == false)
        {
            UnityEngine.Debug.LogError("Dispatcher.ParseMessageType(): All Messages should be inherited from MessageCore: " + methodInfo.DumpString());
            return null;
        }

        // The Request and Reply kinds also need a RequestBase subclass, while other kinds need
        // only MessageCore.
        if (
            (attr.Desc.Kind == DispatchKind.Request || attr.Desc.Kind == DispatchKind.Reply) && 
            paramType.IsSubclassOf(typeof(RequestBase)) == false
        )
        {
            UnityEngine.Debug.LogError("Dispatcher.ParseMessageType(): Request/Reply requires RequestBase type: " + methodInfo.DumpString());
            return null;
        }

        return paramType;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    // [ Lock ] creatorLockObj
    private static Func<IHandlerGroup> DoGetHandlerGroupCreator(Type t)
    {
        var creator = groupCreators.GetOrDefault(t);
        if (null == creator)
        {
            var groupType = typeof(HandlerGroup<>).MakeGenericType(t);
            // The parameterless constructor is looked up once. Each call to the lambda invokes it
            // for a new group, and `as` yields null if the result is not an IHandlerGroup.
            var constructorInfo = groupType.GetConstructor(TypeEx.ZERO_TYPE_ARRAY);

            creator = () => (constructorInfo.Invoke(null) as IHandlerGroup);
            groupCreators.Add(t, creator);
        }
        return creator;
    }

    #endregion Private
}

}
