/*
 * Routes message objects to handler groups keyed by message type, for plain dispatch, queries,
 * requests and replies. Handlers come in as delegates, as an object-and-MethodInfo pair, or in
 * bulk through RegisterMethods. RegisterMethods walks the attribute-tagged methods that
 * DispatcherRegistry reports for a type and derives a filter for each one, and UnregisterMethods
 * repeats that derivation so it finds the same entries. A group is created on the first
 * registration for its type, built by a creator cached per type, and handed the dispatcher's
 * thread-local handler pool. Every send goes through DoDispatch, which stamps the filter and kind
 * onto the message before the group handles it; Initialize fetches the pool and Cleanup drops all
 * groups, caches and the hook.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Runtime.CompilerServices;
using Melvezo;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// Holds all of its state in plain Dictionary and List fields with no locking.
    /// </summary>
    public class Dispatcher
    {
        /// <summary>
        /// Holds one group per message type, keyed by the exact Type given at registration; on
        /// dispatch the key is the message's runtime type.
        /// </summary>
        public Dictionary<Type, IHandlerGroup> TypeToGroup;
        /// <summary>
        /// Per-thread handler pool reached through the static s_pool slot; every group gets this
        /// same wrapper in CreateHandlerGroup.
        /// </summary>
        private TlsCached<HandlerPool> handlerPool;
        /// <summary>
        /// Memo of DispatcherRegistry.GetClassInfo results, so RegisterMethods and
        /// UnregisterMethods query the registry once per type until Cleanup.
        /// </summary>
        private Dictionary<Type, DispatcherRegistry.ClassInfo> classInfoes;
        /// <summary>
        /// Group factories per message type, filled the first time a group for that type is
        /// created.
        /// </summary>
        private Dictionary<Type, Func<IHandlerGroup>> handlerCreators;

        /// <summary>
        /// Called with the live stack of nested dispatches on every push; it only ever fires when
        /// SUF_DEBUG is defined, because the push call is conditional.
        /// </summary>
        public Action<List<Item>> DispatchHook;

        /// <summary>
        /// One dispatch in progress: the receiver passed in (null for requests and replies) and the
        /// message being sent.
        /// </summary>
        public struct Item
        {
            public object Receiver;
            public MessageCore Message;
        }
        /// <summary>
        /// Dispatches currently running; a handler that dispatches again adds a deeper item, and
        /// each item is removed when its DoDispatch returns. It stays empty without SUF_DEBUG.
        /// </summary>
        private List<Item> messageStack;
        private int accessThreadId;
        /// <summary>
        /// Static, so every Dispatcher instance shares this slot; each instance wraps it in its own
        /// TlsCached.
        /// </summary>
        private static TlsSlot<HandlerPool> s_pool = new TlsSlot<HandlerPool>();

        /// <summary>
        /// Allocates the collections only; the pool is fetched later by Initialize.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dispatcher()
        {
            TypeToGroup = new Dictionary<Type, IHandlerGroup>();
            handlerPool = new TlsCached<HandlerPool>(s_pool);
            classInfoes = new Dictionary<Type, DispatcherRegistry.ClassInfo>();
            handlerCreators = new Dictionary<Type, Func<IHandlerGroup>>();
            messageStack = new List<Item>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize()
        {
            // Makes the calling thread's pool exist before any group draws from it.
            handlerPool.GetOrNew();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Cleanup()
        {
            // Dropping the groups drops every registered handler with them. Clearing both caches
            // makes later registrations fetch class info and creators from DispatcherRegistry
            // again.
            TypeToGroup.Clear();
			DispatchHook = null;
            classInfoes.Clear();
            handlerCreators.Clear();

            handlerPool.Flush();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Dispatch(object receiver, MessageBase msg, object filter = null)
        {
            // False both when no handler took the message and when msg is null or its type has no
            // group.
            return DoDispatch(receiver, msg, filter, DispatchKind.Dispatch).IsHandled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Query(object receiver, QueryBase query, object filter = null)
        {
            // Sent as a normal Dispatch-kind message, but the result is IsChainBreaked rather than
            // IsHandled. The answer is whether a handler stopped the chain, which fits the
            // bool-returning query handlers that RegisterMethods insists on.
            return DoDispatch(receiver, query, filter, DispatchKind.Dispatch).IsChainBreaked;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Request<T>(T req, Action<T> replyHandler, object filter = null) where T : RequestBase
        {
            if (replyHandler != null)
            {
                // Registered before the dispatch as a one-shot Reply handler filtered by the
                // request object itself, so a handler that replies inside the dispatch already
                // finds it.
                RegisterHandler(replyHandler, req, HandlerPriority.Default, DispatchKind.Reply, true);
            }

            HandleResult result = DoDispatch(null, req, filter, DispatchKind.Request);

            // When no one handled the request, the pending reply handler is removed so it does not
            // linger in the group.
            if (!result.IsHandled)
            {
                if (replyHandler != null)
                {
                    UnregisterHandler(replyHandler, req, HandlerPriority.Default, DispatchKind.Reply);
                }
            }

            return result.IsHandled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RequestWithHandler(RequestBase req, Delegate replyHandler, object filter = null)
        {
            // Untyped form of Request<T>. The reply handler is filed under the request's runtime
            // type instead of a compile-time T, and the MultipleManaged scheme is spelled out.
            Type reqType = req.GetType();
            if (replyHandler != null)
            {
                Register(reqType, replyHandler, req, HandlerDesc.From(HandlerPriority.Default, ChoreScheme.MultipleManaged, DispatchKind.Reply, true));
            }

            HandleResult result = DoDispatch(null, req, filter, DispatchKind.Request);
            if (!result.IsHandled)
            {
                if (replyHandler != null)
                {
                    Unregister(reqType, replyHandler, req, HandlerPriority.Default, ChoreScheme.MultipleManaged, DispatchKind.Reply);
                }
            }

            return result.IsHandled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Request(RequestBase req, object replyAs, object filter = null)
        {
            // No handler is registered here; ReplyAs is stored on the request so Reply later
            // dispatches with it as the filter. Example: after Request(req, this), a replier's
            // Reply(req) reaches Reply handlers filtered by this, such as a reply method
            // registered by RegisterMethods on this instance without an explicit filter.
            req.ReplyAs = replyAs;
            return DoDispatch(null, req, filter, DispatchKind.Request).IsHandled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Reply(RequestBase req)
        {
            // The filter is ReplyAs when set, otherwise the request, which matches the filter
            // Request<T> gave its one-shot handler when ReplyAs is null.
            var replyFilter = req.ReplyAs ?? req;
            return DoDispatch(null, req, replyFilter, DispatchKind.Reply).IsHandled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CancelReplyHandler<T>(T req, Action<T> replyHandler) where T : RequestBase
        {
            // Uses the same ReplyAs-or-request filter that Reply uses, so it targets the entry a
            // reply would reach; false when T has no group.
            var replyFilter = req.ReplyAs ?? req;
            return UnregisterHandler(replyHandler, replyFilter, HandlerPriority.Default, DispatchKind.Reply);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CancelReplyHandlers<T>(T req) where T : RequestBase
        {
            object replyFilter = req.ReplyAs ?? req;
            // The group is looked up by typeof(T), so T has to be the type the reply handlers were
            // filed under.
            var group = TypeToGroup.GetOrDefault(typeof(T));
            return group != null && group.UnregisterAllByFilter(replyFilter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Register(Type type, Delegate handler, object filter, HandlerPriority priority = HandlerPriority.Default, ChoreScheme scheme = ChoreScheme.MultipleManaged, DispatchKind kind = DispatchKind.Dispatch, bool once = false)
        {
            // Every registration overload ends in DoRegister; this one builds the descriptor from
            // separate settings.
            var desc = HandlerDesc.From(priority, scheme, kind, once);
            return DoRegister(type, handler, filter, desc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Register(Type type, Delegate handler, object filter, HandlerDesc desc)
        {
            return DoRegister(type, handler, filter, desc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RegisterHandler<T>(Action<T> handler, object filter = null, HandlerPriority priority = HandlerPriority.Default, DispatchKind kind = DispatchKind.Dispatch, bool once = false)
        {
            // Plain handlers always get the MultipleManaged scheme; only the chore overloads take
            // a scheme argument.
            var desc = HandlerDesc.From(priority, ChoreScheme.MultipleManaged, kind, once);
            return DoRegister(typeof(T), handler, filter, desc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RegisterHandler<T>(Action<T> handler, object filter, HandlerDesc desc)
        {
            return DoRegister(typeof(T), handler, filter, desc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RegisterChainHandler<T>(Func<T, bool> handler, object filter = null, HandlerPriority priority = HandlerPriority.Default, DispatchKind kind = DispatchKind.Dispatch, bool once = false )
        {
            // Same as RegisterHandler but for bool-returning handlers, still filed under
            // typeof(T).
            var desc = HandlerDesc.From(priority, ChoreScheme.MultipleManaged, kind, once);
            return DoRegister(typeof(T), handler, filter, desc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RegisterChainHandler<T>(Func<T, bool> handler, object filter, HandlerDesc desc)
        {
            return DoRegister(typeof(T), handler, filter, desc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RegisterChoreHandler<T>(Func<T, IEnumerator> handler, object filter = null, HandlerPriority priority = HandlerPriority.Default, ChoreScheme scheme = ChoreScheme.MultipleManaged, DispatchKind kind = DispatchKind.Dispatch, bool once = false)
        {
            // Chore handlers return an IEnumerator and are the ones RegisterMethods expects a
            // non-default ChoreScheme on, so the scheme is exposed here.
            var desc = HandlerDesc.From(priority, scheme, kind, once);
            return DoRegister(typeof(T), handler, filter, desc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RegisterChoreHandler<T>(Func<T, IEnumerator> handler, object filter, HandlerDesc desc)
        {
            return DoRegister(typeof(T), handler, filter, desc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Register(object obj, MethodInfo methodInfo, object filter, int priority = 3000, ChoreScheme scheme = ChoreScheme.MultipleManaged, DispatchKind kind = DispatchKind.Dispatch, bool once = false)
        {
            // Priority is a raw int here instead of a HandlerPriority. The method needs at least
            // one parameter, or indexing its parameter list throws.
            var desc = HandlerDesc.From(priority, scheme, kind, once);
            var dg = DispatcherRegistry.CreateHandler(obj, methodInfo);
            // The group key is the method's message (parameter) type, as RegisterMethods files it.
            return DoRegister(methodInfo.GetParameters()[0].ParameterType, dg, filter, desc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterMethods(object obj, object overrideFilter = null, bool isLocal =false)
        {
            // Uses obj's runtime type and a non-null object, so only instance methods are
            // registered; the generic and Type overloads pass null and register static methods
            // only.
            RegisterMethods(obj, obj.GetType(), overrideFilter, isLocal);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterMethods<T>(object overrideFilter = null, bool isLocal = false)
        {
            RegisterMethods(null, typeof(T), overrideFilter, isLocal);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterMethods(Type type, object overrideFilter = null, bool isLocal = false )
        {
            RegisterMethods(null, type, overrideFilter, isLocal);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Unregister(Type type, Delegate handler, object filter, HandlerPriority priority = HandlerPriority.Default, ChoreScheme scheme = ChoreScheme.MultipleManaged, DispatchKind kind = DispatchKind.Dispatch)
        {
            // The handler is wrapped in a DelegateInfo, the form groups compare on removal; the
            // descriptor is built without a once flag.
            var dgInfo = new DelegateInfo(handler);
            var desc = HandlerDesc.From(priority, scheme, kind);
            return DoUnregister(type, dgInfo, filter, desc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Unregister(Type type, Delegate handler, object filter, HandlerDesc desc)
        {
            var dgInfo = new DelegateInfo(handler);
            return DoUnregister(type, dgInfo, filter, desc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UnregisterHandler<T>(Action<T> handler, object filter = null, HandlerPriority priority = HandlerPriority.Default, DispatchKind kind = DispatchKind.Dispatch)
        {
            var dgInfo = new DelegateInfo(handler);
            var desc = HandlerDesc.From(priority, ChoreScheme.MultipleManaged, kind);
            return DoUnregister(typeof(T), dgInfo, filter, desc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UnregisterHandler<T>(Action<T> handler, object filter, HandlerDesc desc)
        {
            var dgInfo = new DelegateInfo(handler);
            return DoUnregister(typeof(T), dgInfo, filter, desc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UnregisterChainHandler<T>(Func<T, bool> handler, object filter = null, HandlerPriority priority = HandlerPriority.Default, DispatchKind kind = DispatchKind.Dispatch)
        {
            var dgInfo = new DelegateInfo(handler);
            var desc = HandlerDesc.From(priority, ChoreScheme.MultipleManaged, kind);
            return DoUnregister(typeof(T), dgInfo, filter, desc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UnregisterChainHandler<T>(Func<T, bool> handler, object filter, HandlerDesc desc)
        {
            var dgInfo = new DelegateInfo(handler);
            return DoUnregister(typeof(T), dgInfo, filter, desc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UnregisterChoreHandler<T>(Func<T, IEnumerator> handler, object filter = null, HandlerPriority priority = HandlerPriority.Default, ChoreScheme scheme = ChoreScheme.MultipleManaged, DispatchKind kind = DispatchKind.Dispatch)
        {
            var dgInfo = new DelegateInfo(handler);
            var desc = HandlerDesc.From(priority, scheme, kind);
            return DoUnregister(typeof(T), dgInfo, filter, desc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UnregisterChoreHandler<T>(Func<T, IEnumerator> handler, object filter, HandlerDesc desc)
        {
            var dgInfo = new DelegateInfo(handler);
            return DoUnregister(typeof(T), dgInfo, filter, desc);
        }

        /// <summary>
        /// The key is the method's message (parameter) type, mirroring the object-and-MethodInfo
        /// Register overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Unregister(object obj, MethodInfo methodInfo, object filter, int priority = 3000, ChoreScheme scheme = ChoreScheme.MultipleManaged, DispatchKind kind = DispatchKind.Dispatch)
        {
            // Identifies the entry from the object and method directly, the same way
            // UnregisterMethods does, rather than from a freshly built delegate.
            var dgInfo = new DelegateInfo(obj, methodInfo);
            var desc = HandlerDesc.From(priority, scheme, kind);
            return DoUnregister(methodInfo.GetParameters()[0].ParameterType, dgInfo, filter, desc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnregisterMethods(object obj, object overrideFilter = null, bool isLocal = false)
        {
            // Needs the same overrideFilter and isLocal as the matching RegisterMethods call,
            // since both decide which methods are picked and what filter each entry carries.
            UnregisterMethods(obj, obj.GetType(), overrideFilter, isLocal);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnregisterMethods<T>(object overrideFilter = null, bool isLocal = false)
        {
            UnregisterMethods(null, typeof(T), overrideFilter, isLocal);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnregisterMethods(Type type, object overrideFilter = null, bool isLocal = false)
        {
            UnregisterMethods(null, type, overrideFilter, isLocal);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private HandleResult DoDispatch(object receiver, MessageCore msg, object filter, DispatchKind kind)
        {
            // A null message returns NotHandled without touching the debug stack.
            if (msg == null)
            {
                return HandleResult.NotHandled;
            }

            // The message itself carries the filter and kind into the group, overwriting whatever
            // an earlier send set, so a reused message object reflects only its latest send.
            msg.Filter = filter;
            msg.FlagKind = kind;

            DebugPushStack(receiver, msg);
            HandleResult ret = new HandleResult();
            // Looked up by the message's runtime type; when there is no group, the fresh
            // HandleResult created above is returned.
            IHandlerGroup group = TypeToGroup.GetOrDefault(msg.GetType());
            if (group != null)
            {
                ret = group.Handle(receiver, msg);
            }
            // Pairs with the push above, so items for nested dispatches unwind in order.
            DebugPopStack();
            return ret;
        }

        /// <summary>
        /// The compiler removes calls to this unless SUF_DEBUG is defined at the call site.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Diagnostics.Conditional("SUF_DEBUG")]
        private void DebugPushStack(object receiver, MessageCore msg)
        {
            var item = new Item();
            item.Receiver = receiver;
            item.Message = msg;
            messageStack.Add(item);
            if (DispatchHook != null)
            {
                DispatchHook(messageStack);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Diagnostics.Conditional("SUF_DEBUG")]
        private void DebugPopStack()
        {
            // Removes the item added by the matching DebugPushStack call.
            messageStack.RemoveLast();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Diagnostics.Conditional("SUF_DEBUG")]
        private void DebugCheckThreadAcess()
        {
            if (accessThreadId == 0)
            {
                accessThreadId = Thread.CurrentThread.ManagedThreadId;
            }
            else
            {
                if (accessThreadId != Thread.CurrentThread.ManagedThreadId)
                {
                    throw new Exception("Multiple threads accessed same dispatcher: " + accessThreadId + " / " + Thread.CurrentThread.ManagedThreadId);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DoRegister(Type type, Delegate handler, object filter, HandlerDesc desc)
        {
            // The type's group is created and stored on the first registration. Whether the
            // handler is accepted is the group's decision, and its answer is returned.
            IHandlerGroup group = TypeToGroup.GetOrDefault(type);

            if (group == null)
            {
                group = CreateHandlerGroup(type);
                TypeToGroup.Add(type, group);
            }

            return group.Register(handler, filter, desc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsRegistered(Type type, Delegate handler, object filter, HandlerDesc desc)
        {
            // Read-only check used by static RegisterMethods; false when the type has no group
            // yet.
            IHandlerGroup group = TypeToGroup.GetOrDefault(type);
            if (group == null)
            {
                return false;
            }
            return group.IsRegistered(handler, filter, desc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IHandlerGroup CreateHandlerGroup(Type t)
        {
            // The creator comes from DispatcherRegistry once per type and is reused after that.
            Func<IHandlerGroup> creator = handlerCreators.GetOrDefault(t);
            if (creator == null)
            {
                creator = DispatcherRegistry.GetHandlerGroupCreator(t);
                handlerCreators.Add(t, creator);
            }
            IHandlerGroup group = creator();
            // Each new group receives this dispatcher's pool wrapper before it is used.
            group.Setup(handlerPool);
            return group;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DoUnregister(Type type, DelegateInfo dgInfo, object filter, HandlerDesc desc)
        {
            // False when the type never had a group; otherwise the group's own result.
            IHandlerGroup group = TypeToGroup.GetOrDefault(type);
            if (group == null)
            {
                return false;
            }

            return group.Unregister(dgInfo, filter, desc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private DispatcherRegistry.ClassInfo GetClassInfo(Type t)
        {
            // Memoizes DispatcherRegistry.GetClassInfo per type until Cleanup clears the cache.
            var rtn = classInfoes.GetOrDefault(t);
            if (rtn == null)
            {
                rtn = DispatcherRegistry.GetClassInfo(t);
                classInfoes.Add(t, rtn);
            }

            return rtn;
        }

        /// - When obj is null, it is treated as a static class and registration is performed.
        /// - When obj is null and type is the instance method's type, Failed.
        /// - Example :
        ///     Instance methods must be registered with an instance object.
        ///     Static methods must be registered  with the type.
        ///     RegisterMethods(reqUser); // instance method registration
        ///     RegisterMethods(typeof(ExClass)); // static method registration
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RegisterMethods(object obj, Type type, object overrideFilter, bool isLocal)
        {
            // A null obj selects static methods, and obj (or the type when obj is null) is also
            // what later filter steps fall back on.
            bool isStatic = (obj == null);
            var classInfo = GetClassInfo(type);

            for (int i = 0; i < classInfo.Handlers.Count; ++i)
            {
                var handlerInfo = classInfo.Handlers[i];
                // isStatic이 무엇이든, MethodInfo의 static 부분은 언제나 일치해야 등록 함수 선별
                if (isStatic != handlerInfo.MethodInfo.IsStatic)
                {
                    continue;
                }

                // isLocal 등록해야 할 함수만 등록 진행.
                if (handlerInfo.Attribute.Local != isLocal)
                {
                    continue;
                }

                // 특별 체크 - Query반환형은 bool이여야 함
                if (handlerInfo.MessageType.IsSubclassOf(typeof(QueryBase)))
                {
                    // Query handlers with any other return type are logged and skipped, so they
                    // are never registered.
                    if (handlerInfo.MethodInfo.ReturnType != typeof(bool))
                    {
                        Debug.LogError("Dispatcher.RegisterMethods(): Query Handler should be return bool: " + handlerInfo.MethodInfo.DumpString());
                        continue;
                    }
                }

                // 특별 체크 - Chore 반환형은 IEnumerator여야 함
                if (handlerInfo.Attribute.Desc.Scheme != ChoreScheme.MultipleManaged)
                {
                    // Only a warning: a non-default scheme on a method that does not return
                    // IEnumerator still goes on to CreateHandler and may register.
                    if (handlerInfo.MethodInfo.ReturnType != typeof(IEnumerator))
                    {
                        Debug.LogWarning("Dispatcher.RegisterMethods(): ChoreScheme assigned to Non-Chore handler: " + handlerInfo.MethodInfo.DumpString());
                    }
                }

                // Builds a delegate for the method against its message type; null means the
                // signature fits no supported shape.
                var dg = DispatcherRegistry.CreateHandler(obj, handlerInfo.MethodInfo, handlerInfo.MessageType);
                if (dg == null)
                {
                    // A method returning IEnumerable gets a specific hint naming IEnumerator as
                    // the expected return type.
                    if (handlerInfo.MethodInfo.ReturnType == typeof(IEnumerable))
                    {
                        Debug.LogError("Dispatcher.RegisterMethods(): Signature Invalid. Return type should be IEnumerator: " + handlerInfo.MethodInfo.DumpString());
                    }
                    else
                    {
                        Debug.LogError("Dispatcher.RegisterMethods(): Signature Invalid: " + handlerInfo.MethodInfo.DumpString());
                    }
                    continue;
                }

                // Filter steps run in a fixed order, with later steps winning: attribute filter,
                // Reply default, this-filter, local path prefix, override. Example: a Reply method
                // with no attribute filter on instance x gets x, and with HasOverrideFilter it
                // ends up as overrideFilter, which may be null.
                bool isReply = (handlerInfo.Attribute.Desc.Kind == DispatchKind.Reply);

                // 필터를 덮어쓰는 코드
                object filter = handlerInfo.Attribute.Filter;

                // Reply 메서드인 경우 필터 선정
                if (isReply && filter == null)
                {
                    // 인스턴스 메서드인 경우는 인스턴스가, 정적 메서드인 경우는 타입이 필터 기본값이 된다.
                    filter = obj ?? classInfo.Type;
                }

                // THISONLY플래그가 있고 THIS값이 추가되었다면 덮어씌운다.
                if (handlerInfo.Attribute.HasThisFilter)
                {
                    filter = obj ?? classInfo.Type;
                }

                // A local handler's path filter is relative to its node, as the assistants below the
                // node send it ("./Name").
                if (isLocal && filter is string localPath && !localPath.StartsWith(HandlerAttribute.LOCAL_PATH_START))
                {
                    // A filter that already starts with the prefix is left alone, so the prefix is
                    // never doubled; non-string filters pass through unchanged.
                    filter = HandlerAttribute.LOCAL_PATH_START + localPath;
                }

                // OVERRIDE플래그가 있는 경우는 항상 overrideFilter를 덮어씌운다.
                if (handlerInfo.Attribute.HasOverrideFilter)
                {
                    // Applied last, so it beats both the Reply default and the this-filter, and a
                    // null overrideFilter clears the filter.
                    filter = overrideFilter;
                }

                // Only static registrations check for an existing entry first, so registering a
                // type's methods twice skips handlers already in place instead of logging a
                // failure; instance registrations rely on the group's answer.
                if (obj == null)
                {
                    if (IsRegistered(handlerInfo.MessageType, dg, filter, handlerInfo.Attribute.Desc))
                    {
                        continue;
                    }
                }

                if (!DoRegister(handlerInfo.MessageType, dg, filter, handlerInfo.Attribute.Desc))
                {
                    // A refused registration is logged, and the loop moves on to the next method.
                    Debug.LogError("Dispatcher.RegisterMethods(): Register Failed: " + handlerInfo.MethodInfo.DumpString());
                }

                // The per-handler Debug flag on the attribute's descriptor prints the method and
                // its priority.
                if (handlerInfo.Attribute.Desc.Debug)
                {
                    Debug.Log("Dispatcher.RegisterMethods(): Registered: " + handlerInfo.MethodInfo.DumpString() + " / " + handlerInfo.Attribute.Desc.Priority);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UnregisterMethods(object obj, Type type, object overrideFilter, bool isLocal = false)
        {
            // Repeats RegisterMethods' selection and filter steps. If the two drift apart, the
            // computed filter or descriptor no longer matches the stored entry, and DoUnregister
            // fails with a logged error.
            bool isStatic = (obj == null);
            var classInfo = GetClassInfo(type);
            // A null class info is reported and nothing is removed.
            if (classInfo == null)
            {
                Debug.LogError("Dispatcher.UnregisterMethods(): This type have never registered: " + type);
                return;
            }

            for (int i = 0; i < classInfo.Handlers.Count; ++i)
            {
                var handlerInfo = classInfo.Handlers[i];

                if (isStatic != handlerInfo.MethodInfo.IsStatic)
                {
                    continue;
                }

                if (handlerInfo.Attribute.Local != isLocal)
                {
                    continue;
                }

                // 특별 체크 - Query반환형은 bool이여야 함
                if (handlerInfo.MessageType.IsSubclassOf(typeof(QueryBase)))
                {
                    if (handlerInfo.MethodInfo.ReturnType != typeof(bool))
                    {
                        // Skipped without a log, since RegisterMethods never registered these.
                        continue;
                    }
                }

                // 필터를 덮어쓰는 코드
                bool isReply = (handlerInfo.Attribute.Desc.Kind == DispatchKind.Reply);
                object filter = handlerInfo.Attribute.Filter;

                // Reply 메서드인 경우 필터 선정
                if (isReply && filter == null)
                {
                    // 인스턴스 메서드인 경우는 인스턴스가, 정적 메서드인 경우는 타입이 필터 기본값이 된다.
                    filter = obj ?? classInfo.Type;
                }

                // THISONLY플래그가 있고 THIS값이 추가되었다면 덮어씌운다.
                if (handlerInfo.Attribute.HasThisFilter)
                {
                    filter = obj ?? classInfo.Type;
                }

                // A local handler's path filter is relative to its node, as the assistants below the
                // node send it ("./Name").
                if (isLocal && filter is string localPath && !localPath.StartsWith(HandlerAttribute.LOCAL_PATH_START))
                {
                    filter = HandlerAttribute.LOCAL_PATH_START + localPath;
                }

                // OVERRIDE플래그가 있는 경우는 항상 overrideFilter를 덮어씌운다.
                if (handlerInfo.Attribute.HasOverrideFilter)
                {
                    filter = overrideFilter;
                }

                // The entry is located by object and MethodInfo, and the attribute's descriptor is
                // passed as is.
                var delegateInfo = new DelegateInfo(obj, handlerInfo.MethodInfo);
                if (!DoUnregister(handlerInfo.MessageType, delegateInfo, filter, handlerInfo.Attribute.Desc))
                {
                    Debug.LogError("Dispatcher.UnregisterMethods(): Unregister Failed: " + handlerInfo.MethodInfo.DumpString());
                }
            }
        }
    }
}
