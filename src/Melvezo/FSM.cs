/*
 * Builds and caches reflection metadata for state-machine context classes and pools per-event
 * handler tables. GetClassInfo is the entry point: it builds a ClassInfo once per type, through
 * CreateClassInfo, ExtractMethods and ExtractParts, which also recurses into part field types. It
 * then runs ParseStateInfo to map each FSM-attributed method to integer values of a given state
 * enum and to group MessageCore handlers by state. The static dictionaries are shared by every FSM
 * instance. SpawnStateHandler and DespawnStateHandler recycle StateHandler<TEvent> objects per
 * event type, and an event type must have been spawned before it can be despawned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

using Object = UnityEngine.Object;

namespace Melvezo
{
    public class FSM
    {
        public const int MAX_CONT_SWITCHING = 100;

        /// <summary>
        /// Chooses the clock for StateBeginTime and StateElapsedTime: false reads Time.time, true
        /// reads TimeEx.RealtimeSinceStartup. Changing it after ResetStateBeginTime subtracts a
        /// time taken from the other clock.
        /// </summary>
        public bool UseRealtime = false;
        public float StateBeginTime;
        /// <summary>
        /// Example: StateBeginTime 3.5 and Time.time 5.0 give 1.5 seconds in the current state.
        /// </summary>
        public float StateElapsedTime { get { return (!UseRealtime ? Time.time : TimeEx.RealtimeSinceStartup) - StateBeginTime; } }

        public bool TraceStateChange = false;

        /// <summary>
        /// The base class has no state and returns null; subclasses are expected to override it.
        /// </summary>
        public virtual string CurrentStateName { get { return null; } }

        public int DebugId = 0;

        /// <summary>
        /// Keyed by context or part type; an entry is added only after its methods and parts have
        /// been extracted.
        /// </summary>
        static Dictionary<Type, ClassInfo> classInfoes;
        /// <summary>
        /// Maps event types to factories that return a new StateHandler&lt;TEvent&gt; as object.
        /// </summary>
        static Dictionary<Type, Func<object>> stateHandlerCreators;
        /// <summary>
        /// Per event type, the handlers returned by DespawnStateHandler and waiting to be reused.
        /// </summary>
        static Dictionary<Type, List<StateHandler>> stateHandlerPool;

        /// <summary>
        /// Registers lambda creators for the four built-in events, so they never go through the
        /// reflection path in CreateHandlerCreator.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static FSM()
        {
            classInfoes = new Dictionary<Type, ClassInfo>();
            stateHandlerCreators = new Dictionary<Type, Func<object>>();
            stateHandlerPool = new Dictionary<Type, List<StateHandler>>();

            Prepare<EndState>();
            Prepare<BeginState>();
            Prepare<Initializing>();
            Prepare<Updating>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FSM() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetStateBeginTime()
        {
            StateBeginTime = !UseRealtime ? Time.time : TimeEx.RealtimeSinceStartup;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool SwitchTo(string stateName, bool recurrentable = false)
        {
            Debug.LogError("FSM.SwitchTo(): Not Implemented");
            return false;
        }

        /// <summary>
        /// TryAdd keeps the first creator, so calling this again for the same type does nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Prepare<TEvent>() where TEvent : class
        {
            Func<object> func = () => new StateHandler<TEvent>();
            stateHandlerCreators.TryAdd(typeof(TEvent), func);
        }

        /// <summary>
        /// Only passes the closed StateHandler&lt;TEvent&gt; type to AotCompile.Reify; no creator
        /// is registered.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void PrepareAot<TEvent>() where TEvent : class
        {
            AotCompile.Reify<StateHandler<TEvent>>();
        }

        /// <summary>
        /// Parsing for a stateType that has already been seen returns at once inside
        /// ParseStateInfo, so repeated calls with the same pair are cheap.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ClassInfo GetClassInfo(Type type, Type stateType)
        {
            var classInfo = classInfoes.GetOrDefault(type) ?? CreateClassInfo(type);
            ParseStateInfo(classInfo, stateType);
            return classInfo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected Func<object> GetStateHandlerCreator(Type eventType)
        {
            // Event types without a prepared lambda get a reflection-based creator, which is
            // cached on first use.
            return stateHandlerCreators.GetOrDefault(eventType) ?? CreateHandlerCreator(eventType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected StateHandler SpawnStateHandler(Type eventType)
        {
            var recyclePool = stateHandlerPool.GetOrDefault(eventType);
            // Creating the pool list on first spawn is what later lets DespawnStateHandler accept
            // this event type.
            if (recyclePool == null)
            {
                recyclePool = new List<StateHandler>();
                stateHandlerPool.Add(eventType, recyclePool);
            }

            // Reuses the most recently despawned handler before creating a new one.
            if (recyclePool.Count > 0)
                return recyclePool.RemoveLast();

            var creator = GetStateHandlerCreator(eventType);

            return creator() as StateHandler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void DespawnStateHandler(Type eventType, StateHandler stateHandler)
        {
            var recyclePool = stateHandlerPool.GetOrDefault(eventType);

            // The pool only exists if the event type was spawned at least once, so the handler is
            // not pooled otherwise.
            if (recyclePool == null)
            {
                Debug.LogError("FSM.DespawnStateHandler(): Never spawned: " + eventType.FullName);
                return;
            }

            // Clearing the table before pooling means a respawned handler starts with no
            // state-to-delegate entries.
            stateHandler.Reset();
            recyclePool.Add(stateHandler);
        }


        /// <summary>
        /// DefaultConstructor stays null for abstract types and for types without a public
        /// parameterless constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        ClassInfo CreateClassInfo(Type contextType)
        {
            var classInfo = new ClassInfo();
            classInfo.Type = contextType;
            if (!contextType.IsAbstract)
                classInfo.DefaultConstructor = contextType.GetConstructor(TypeEx.ZERO_TYPE_ARRAY);

            classInfo.IsFSMPart = contextType.IsSubclassOf(typeof(FSMPartBase));
            if (classInfo.IsFSMPart)
            {
                var formalType = GetBaseFormalFSMPart(contextType);
                if (formalType != null)
                {
                    classInfo.IsFormalFSMPart = true;
                    // The single generic argument of FormalFSMPart<T> is the owner type that
                    // ExtractParts checks against.
                    classInfo.FormalContextType = formalType.GetGenericArguments()[0];
                }
            }

            ExtractMethods(classInfo);
            ExtractParts(classInfo);

            // The type is cached only after ExtractParts, which may already have built and cached
            // ClassInfos for its part types.
            classInfoes.Add(classInfo.Type, classInfo);

            return classInfo;
        }

        /// <summary>
        /// Starts at the base type and walks up, returning the closed FormalFSMPart&lt;T&gt; or
        /// null when object is reached.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        Type GetBaseFormalFSMPart(Type type)
        {
            type = type.BaseType;
            while (type != typeof(object))
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(FormalFSMPart<>))
                    return type;
                type = type.BaseType;
            }

            return null;
        }

        /// <summary>
        /// Walks from the most derived type up through its bases with DeclaredOnly, so each level's
        /// own methods are seen once and derived versions are recorded before base ones.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ExtractMethods(ClassInfo classInfo)
        {
            var type = classInfo.Type;
            while (type != typeof(object))
            {
                var methods = type.GetMethods(BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic);
                for (int i = 0; i < methods.Length; ++i)
                {
                    var methodInfo = methods[i];
                    var attrs = RetrieveFSMAttribute(methodInfo);
                    if (attrs == null || attrs.Length == 0)  // is FSM Handler Method?
                        continue;

                    // A method on an FSMPart whose attribute names a specific State is logged and
                    // skipped; parts may only rely on guessed or all-state attributes.
                    if (classInfo.IsFSMPart && HaveExplicitState(attrs))
                    {
                        Debug.LogError("FSM.ExtractMethods(): FSMPart should not contain [FSM('SpecificState')]: " + methodInfo.DumpString());
                        continue;
                    }

                    // Handlers must return void or IEnumerator and take exactly one parameter,
                    // whose type becomes the event type.
                    bool isChore = methodInfo.ReturnType == typeof(IEnumerator);
                    if (!isChore && methodInfo.ReturnType != typeof(void))
                    {
                        Debug.LogError("FSM.ExtractMethods(): Return Type Invalid: " + methodInfo.DumpString());
                        continue;
                    }

                    var parameters = methodInfo.GetParameters();
                    if (parameters.Length != 1)
                    {
                        Debug.LogError("FSM.ExtractMethods(): ParameterCount Invalid: " + methodInfo.DumpString());
                        continue;
                    }

                    var eventType = parameters[0].ParameterType;
                    // This only logs; the IEnumerator handler is still recorded for the
                    // non-Updating event.
                    if (isChore && eventType != typeof(Updating))
                        Debug.LogError("FSM.ExtractMethods(): FSM Chore Handler is only for Updating event." + methodInfo.DumpString());

                    // Because derived levels come first, a base declaration matching an already
                    // recorded virtual method of the same name and event type is skipped.
                    if (IsOverrided(classInfo, methodInfo.Name, eventType))
                        continue;

                    var method = new ClassInfo.Method();
                    method.Info = methodInfo;
                    method.EventType = eventType;
                    // Methods handling MessageCore-derived events always end up with a
                    // HandlerAttr, a default one when none is declared.
                    method.IsDispatcherMessage = eventType.IsSubclassOf(typeof(MessageCore));

                    method.IsChoreHandler = isChore;
                    // Void handlers are bound as Action<TEvent>, and IEnumerator handlers as
                    // Func<TEvent, IEnumerator>.
                    method.HandlerType = !isChore
                        ? typeof(Action<>).MakeGenericType(eventType)
                        : typeof(Func<,>).MakeGenericType(eventType, typeof(IEnumerator));
                    method.Attributes = attrs;
                    method.HandlerAttr = methodInfo.GetAttribute<HandlerAttribute>(false);
                    if (method.IsDispatcherMessage && method.HandlerAttr == null)
                        method.HandlerAttr = new HandlerAttribute();

                    classInfo.Methods.Add(method);
                }

                type = type.BaseType;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool HaveExplicitState(FSMAttribute[] attrs)
        {
            for (int i = 0; i < attrs.Length; ++i)
            {
                if (attrs[i].State != null)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Collects [FSMPart] fields level by level. A field whose type does not derive from
        /// FSMPartBase is logged and skipped, and valid part types get their own ClassInfo, built
        /// recursively.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ExtractParts(ClassInfo classInfo)
        {
            var type = classInfo.Type;
            while (type != typeof(object))
            {
                const BindingFlags flag = BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic;
                var fields = type.GetFields(flag);
                for (int i = 0; i < fields.Length; ++i)
                {
                    var fieldInfo = fields[i];
                    var attr = fieldInfo.GetAttribute<FSMPartAttribute>(false);
                    if (attr == null) // is FSMPart?
                        continue;

                    if (!fieldInfo.FieldType.IsSubclassOf(typeof(FSMPartBase)))
                    {
                        Debug.LogError("FSM.ExtractParts(): [FSMPart] field should be inherited from FSMPart: " + fieldInfo.DumpString());
                        continue;
                    }

                    var partClassInfo = classInfoes.GetOrDefault(fieldInfo.FieldType) ?? CreateClassInfo(fieldInfo.FieldType);
                    // The check uses the level that declares the field, not the most derived type.
                    // For example, a field declared on base B of owner D must accept B.
                    if (partClassInfo.IsFormalFSMPart && !partClassInfo.FormalContextType.IsAssignableFrom(type))  // FormalFSMPart have generic type parameter that restricts the type of owner object.
                    {
                        Debug.LogError("FSM.ExtractParts(): Can't cast to TContext of FormalFSMPart: " + fieldInfo.DumpString());
                        continue;
                    }

                    var part = new ClassInfo.Part();
                    part.Field = fieldInfo;
                    part.Class = partClassInfo;
                    part.Attribute = attr;

                    classInfo.Parts.Add(part);
                }

                type = type.BaseType;
            }
        }

        /// <summary>
        /// Non-inherited attributes take priority; the inherited lookup runs only when the method
        /// itself declares none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        FSMAttribute[] RetrieveFSMAttribute(MethodInfo methodInfo)
        {
            var attrs = methodInfo.GetCustomAttributes(typeof(FSMAttribute), false) as FSMAttribute[];
            if (attrs.Length == 0)
                attrs = methodInfo.GetCustomAttributes(typeof(FSMAttribute), true) as FSMAttribute[];  // for FSM.Updating handler inheritance

            return attrs;
        }

        /// <summary>
        /// Turns a method's attributes into int state values. The casts to int assume the enum's
        /// underlying type is int.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        List<int> ParseAttributeToStates(MethodInfo methodInfo, FSMAttribute[] attrs, Type stateType)
        {
            var states = new List<int>(attrs.Length);
            for (int attrIndex = 0; attrIndex < attrs.Length; ++attrIndex)
            {
                // A single ForAllState attribute makes the method handle every enum value, and all
                // other attributes are ignored.
                if (attrs[attrIndex].ForAllState)
                {
                    var allStates = Enum.GetValues(stateType);
                    for (int i = 0; i < allStates.Length; ++i)
                        states.Add((int)allStates.GetValue(i));
                    return states;
                }
            }

            for (int attrIndex = 0; attrIndex < attrs.Length; ++attrIndex)
            {
                var attr = attrs[attrIndex];
                // An attribute without a State falls back to the method name. States that cannot
                // be resolved are logged and dropped, and duplicates are kept.
                object state = attr.State ?? GuessState(stateType, methodInfo);
                if (state == null)
                {
                    Debug.LogError("FSM.ParseAttributeToStates(): Can't guess State from MethodName: " + methodInfo.DumpString() + " / " + stateType.FullName);
                    continue;
                }

                states.Add((int)state);
            }

            return states;
        }

        /// <summary>
        /// Example: a method named StateIdle first tries "StateIdle" and then "Idle", both
        /// case-insensitively, against the enum names.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        object GuessState(Type stateType, MethodInfo methodInfo)
        {
            var state = EnumEx.Parse(stateType, methodInfo.Name, true);
            if (state != null)
                return state;

            state = EnumEx.Parse(stateType, methodInfo.Name.RemovePrefix("State"), true);
            return state;
        }

        /// <summary>
        /// Only virtual matches count, so a non-virtual base method with the same name and event is
        /// still recorded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsOverrided(ClassInfo classInfo, string methodName, Type eventType)
        {
            for (int i = 0; i < classInfo.Methods.Count; ++i)
            {
                var m = classInfo.Methods[i];
                if (m.Info.Name == methodName && m.EventType == eventType && m.Info.IsVirtual)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Recording stateType before recursing stops repeat work and ensures that each part is
        /// parsed with the owner's state enum.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ParseStateInfo(ClassInfo classInfo, Type stateType)
        {
            if (classInfo.StateTypes.Contains(stateType))
                return;

            classInfo.StateTypes.Add(stateType);
            ParseMethodByState(classInfo, stateType);
            ClassifyDispatcherMessage(classInfo, stateType);

            for (int index = 0; index < classInfo.Parts.Count; ++index)
            {
                var part = classInfo.Parts[index];
                ParseStateInfo(part.Class, stateType);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ParseMethodByState(ClassInfo classInfo, Type stateType)
        {
            for (int i = 0; i < classInfo.Methods.Count; ++i)
            {
                var method = classInfo.Methods[i];
                var stateInts = ParseAttributeToStates(method.Info, method.Attributes, stateType);
                // Methods with no resolvable state get no entry for this stateType, so they are
                // absent from later lookups for it.
                if (stateInts == null || stateInts.Count == 0)
                    continue;

                method.StateTypeToStateInts.Add(stateType, stateInts);
            }
        }

        /// <summary>
        /// Builds, per stateType and state value, the list of MessageCore handler methods active in
        /// that state. A state listed twice for one method adds the method twice.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ClassifyDispatcherMessage(ClassInfo classInfo, Type stateType)
        {
            for (int i = 0; i < classInfo.Methods.Count; ++i)
            {
                var method = classInfo.Methods[i];
                if (!method.IsDispatcherMessage)
                    continue;

                var stateInts = method.StateTypeToStateInts.GetOrDefault(stateType);
                if (stateInts == null)
                    continue;

                for (int j = 0; j < stateInts.Count; ++j)
                {
                    var stateInt = stateInts[j];

                    var target = classInfo.StateIntToDispatcherMethods.GetOrDefault(stateType, stateInt);
                    if (target == null)
                    {
                        target = new List<ClassInfo.Method>();
                        classInfo.StateIntToDispatcherMethods.Add(stateType, stateInt, target);
                    }

                    target.Add(method);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        Func<object> CreateHandlerCreator(Type eventType)
        {
            // Each call of the returned creator invokes the parameterless constructor through
            // reflection.
            var handlerType = typeof(StateHandler<>).MakeGenericType(eventType);
            var constructor = handlerType.GetConstructor(TypeEx.ZERO_TYPE_ARRAY);

            Func<object> creator = () => constructor.Invoke(null);
            // Add rather than TryAdd: this is reached only after GetStateHandlerCreator found no
            // cached entry.
            stateHandlerCreators.Add(eventType, creator);

            return creator;
        }

        /// <summary>
        /// Reflection results for one context or part type, filled once by CreateClassInfo and
        /// extended per state enum by ParseStateInfo.
        /// </summary>
        protected class ClassInfo
        {
            public class Method
            {
                public MethodInfo Info;
                public Type EventType;
                public bool IsDispatcherMessage;
                public bool IsChoreHandler;
                public Type HandlerType;
                public FSMAttribute[] Attributes;
                public HandlerAttribute HandlerAttr;

                /// <summary>
                /// Filled by ParseMethodByState, with one list of state values per enum type that
                /// the method was parsed against.
                /// </summary>
                public Dictionary<Type, List<int>> StateTypeToStateInts = new Dictionary<Type, List<int>>();
            }

            public class Part
            {
                public FieldInfo Field;
                public ClassInfo Class;
                public FSMPartAttribute Attribute;
            }

            public Type Type;
            /// <summary>
            /// State enum types already parsed for this class; this set guards ParseStateInfo.
            /// </summary>
            public HashSet<Type> StateTypes = new HashSet<Type>();
            public ConstructorInfo DefaultConstructor;

            public bool IsFSMPart;

            /// <summary>
            /// Set only for FSMPartBase subclasses that derive from FormalFSMPart&lt;T&gt;;
            /// FormalContextType then holds T.
            /// </summary>
            public bool IsFormalFSMPart;
            public Type FormalContextType;

            public List<Method> Methods = new List<Method>();
            public List<Part> Parts = new List<Part>();

            /// <summary>
            /// Indexed by state enum type and state value, and filled by ClassifyDispatcherMessage.
            /// </summary>
            public Dictionary<Type, int, List<Method>> StateIntToDispatcherMethods = new Dictionary<Type, int, List<Method>>();  // for dispatcher message
        }

        /// <summary>
        /// The non-generic base lets the pool and the creators hold handlers for different event
        /// types together.
        /// </summary>
        protected abstract class StateHandler
        {
            public abstract bool Add(int stateInt, object handler);
            public abstract void Dispatch(int stateInt, object e);
            public abstract void Reset();
            public abstract object DebugObject();
        }

        protected class StateHandler<TEvent> : StateHandler where TEvent : class
        {
            /// <summary>
            /// Holds at most one delegate per state value.
            /// </summary>
            Dictionary<int, Action<TEvent>> stateIntToHandler = new Dictionary<int, Action<TEvent>>();

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override bool Add(int stateInt, object handler)
            {
                // A later Add for the same state replaces the earlier delegate. A handler that is
                // not an Action<TEvent> is stored as null, which Dispatch then ignores.
                return stateIntToHandler.AddOrUpdate(stateInt, handler as Action<TEvent>);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void Dispatch(int stateInt, object e)
            {
                // An unknown state or a null delegate does nothing. An event of the wrong type
                // reaches the handler as null because of the as cast.
                var handler = stateIntToHandler.GetOrDefault(stateInt);
                if (handler == null)
                    return;
                handler(e as TEvent);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void Reset()
            {
                stateIntToHandler.Clear();
            }

            [MethodImpl(MethodImplOptions.NoInlining)] public StateHandler() { }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override object DebugObject()
            {
                // Returns the live dictionary, not a copy, so changes to it affect dispatch.
                return stateIntToHandler;
            }
        }
    }
}
