/*
 * Declares the method attribute that marks handler methods, plus subclasses that mark reply and
 * request handlers. Every constructor forwards to a five-argument constructor taking filter, kind,
 * priority, scheme and debug. Arguments that are not given get a null filter, priority 3000, the
 * MultipleManaged scheme and debug false. The class chosen fixes the kind: HandlerAttribute gives
 * Dispatch, ReplyHandlerAttribute gives Reply, RequestHandlerAttribute gives Request.
 * DispatchAgent reads Desc.Kind, Desc.Scheme, Filter and the two filter flags to decide whether
 * and where to bind each marked method.
 */
using System;
using JetBrains.Annotations;

namespace Melvezo
{
    [MeansImplicitUse(ImplicitUseKindFlags.Access)]
    [AttributeUsage(AttributeTargets.Method)]
    public partial class HandlerAttribute : Attribute
    {
        public const string LOCAL_PATH_START = "./";

        /// <summary>
        /// The setter is private, so Filter can only be assigned inside the class. DispatchAgent
        /// uses it as a dictionary key, so it needs stable equality; null means the method is bound
        /// as the general handler.
        /// </summary>
        public object Filter { get; private set; }

        /// <summary>
        /// DispatchAgent treats this flag, and HasOverrideFilter, as a reason to ignore Filter and
        /// bind the method as the general handler.
        /// </summary>
        public bool HasThisFilter;

        public bool HasOverrideFilter;

        public bool Local;

        /// <summary>
        /// DispatchAgent binds a method only when Desc.Kind is Dispatch and Desc.Scheme is not
        /// Thread.
        /// </summary>
        public HandlerDesc Desc;

        /// <summary>
        /// Equivalent to no filter, Dispatch kind, priority 3000, MultipleManaged scheme and debug
        /// off.
        /// </summary>
        public HandlerAttribute() : this(null, DispatchKind.Dispatch, 3000, ChoreScheme.MultipleManaged, false) { }

        /// <summary>
        /// When the argument is an int literal or a HandlerPriority value, C# overload resolution
        /// picks the priority overload over this object one. Writing [Handler(5)] therefore sets
        /// priority 5, not filter 5.
        /// </summary>
        public HandlerAttribute(object filter) : this(filter, DispatchKind.Dispatch, 3000,
            ChoreScheme.MultipleManaged, false) { }

        /// <summary>
        /// The enum value is cast to int, so its underlying number becomes the priority; the int
        /// overloads accept any number directly.
        /// </summary>
        public HandlerAttribute(HandlerPriority priority) : this(null, DispatchKind.Dispatch, (int) priority,
            ChoreScheme.MultipleManaged, false) { }

        public HandlerAttribute(int priority) : this(null, DispatchKind.Dispatch, priority,
            ChoreScheme.MultipleManaged, false) { }

        /// <summary>
        /// Passing ChoreScheme.Thread here creates a handler that DispatchAgent skips.
        /// </summary>
        public HandlerAttribute(ChoreScheme scheme) : this(null, DispatchKind.Dispatch,
            3000, scheme, false) { }

        /// <summary>
        /// The remaining overloads cover each combination of filter, priority and scheme. Any
        /// argument that is left out takes the same defaults as the parameterless constructor.
        /// </summary>
        public HandlerAttribute(object filter, HandlerPriority priority) : this(filter, DispatchKind.Dispatch,
            (int) priority, ChoreScheme.MultipleManaged, false) { }

        public HandlerAttribute(object filter, int priority) : this(filter, DispatchKind.Dispatch, priority,
            ChoreScheme.MultipleManaged, false) { }

        public HandlerAttribute(object filter, ChoreScheme scheme) : this(filter, DispatchKind.Dispatch,
            3000, scheme, false) { }

        public HandlerAttribute(HandlerPriority priority, ChoreScheme scheme) : this(null, DispatchKind.Dispatch,
            (int) priority, scheme, false) { }

        public HandlerAttribute(int priority, ChoreScheme scheme) : this(null, DispatchKind.Dispatch, priority, scheme,
            false)
        { }

        public HandlerAttribute(object filter, HandlerPriority priority, ChoreScheme scheme) : this(filter,
            DispatchKind.Dispatch, (int) priority, scheme, false) { }

        public HandlerAttribute(object filter, int priority, ChoreScheme scheme) : this(filter, DispatchKind.Dispatch,
            priority, scheme, false) { }

        /// <summary>
        /// Only this overload, and its counterparts in the subclasses, lets the caller set the
        /// debug argument; every other overload passes false.
        /// </summary>
        public HandlerAttribute(object filter, int priority, ChoreScheme scheme,
            bool debug) : this(filter, DispatchKind.Dispatch, priority, scheme, debug) { }
    }

    /// <summary>
    /// It offers the same overload set as HandlerAttribute but fixes the kind to Reply. Because the
    /// kind is not Dispatch, DispatchAgent never binds methods marked with it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ReplyHandlerAttribute : HandlerAttribute
    {
        /// <summary>
        /// Same defaults as the base parameterless constructor, only with Reply kind.
        /// </summary>
        public ReplyHandlerAttribute() : base(null, DispatchKind.Reply, 3000, ChoreScheme.MultipleManaged, false) { }

        public ReplyHandlerAttribute(object filter) : base(filter, DispatchKind.Reply, 3000,
            ChoreScheme.MultipleManaged, false)
        { }

        public ReplyHandlerAttribute(HandlerPriority priority) : base(null, DispatchKind.Reply, (int) priority,
            ChoreScheme.MultipleManaged, false) { }

        public ReplyHandlerAttribute(int priority) : base(null, DispatchKind.Reply, priority,
            ChoreScheme.MultipleManaged, false) { }

        /// <summary>
        /// Scheme-only form; priority stays at 3000 and there is no filter.
        /// </summary>
        public ReplyHandlerAttribute(ChoreScheme scheme) : base(null, DispatchKind.Reply, 3000,
            scheme, false) { }

        public ReplyHandlerAttribute(object filter, HandlerPriority priority) : base(filter, DispatchKind.Reply,
            (int) priority, ChoreScheme.MultipleManaged, false) { }

        public ReplyHandlerAttribute(object filter, int priority) : base(filter, DispatchKind.Reply, priority,
            ChoreScheme.MultipleManaged, false) { }

        public ReplyHandlerAttribute(object filter, ChoreScheme scheme) : base(filter, DispatchKind.Reply,
            3000, scheme, false) { }

        public ReplyHandlerAttribute(HandlerPriority priority, ChoreScheme scheme) : base(null, DispatchKind.Reply,
            (int) priority, scheme, false) { }

        public ReplyHandlerAttribute(int priority, ChoreScheme scheme) : base(null, DispatchKind.Reply, priority,
            scheme, false) { }

        public ReplyHandlerAttribute(object filter, HandlerPriority priority,
            ChoreScheme scheme) : base(filter, DispatchKind.Reply, (int) priority, scheme, false) { }

        public ReplyHandlerAttribute(object filter, int priority, ChoreScheme scheme) : base(filter, DispatchKind.Reply,
            priority, scheme, false) { }

        /// <summary>
        /// Debug-capable form for reply handlers.
        /// </summary>
        public ReplyHandlerAttribute(object filter, int priority, ChoreScheme scheme,
            bool debug) : base(filter, DispatchKind.Reply, priority, scheme, debug) { }
    }

    /// <summary>
    /// It offers the same overload set with the kind fixed to Request, listed in a different order.
    /// DispatchAgent also skips these methods because their kind is not Dispatch.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class RequestHandlerAttribute : HandlerAttribute
    {
        /// <summary>
        /// Null filter, priority 3000, MultipleManaged scheme and debug off, with Request kind.
        /// </summary>
        public RequestHandlerAttribute() : base(null, DispatchKind.Request, 3000, ChoreScheme.MultipleManaged, false) { }

        /// <summary>
        /// Just as in the base class, an int or HandlerPriority argument binds to a priority
        /// overload rather than to this filter overload.
        /// </summary>
        public RequestHandlerAttribute(object filter) : base(filter, DispatchKind.Request, 3000,
            ChoreScheme.MultipleManaged, false)
        { }

        public RequestHandlerAttribute(HandlerPriority priority) : base(null, DispatchKind.Request, (int) priority,
            ChoreScheme.MultipleManaged, false) { }

        public RequestHandlerAttribute(object filter, HandlerPriority priority) : base(filter, DispatchKind.Request,
            (int) priority, ChoreScheme.MultipleManaged, false) { }

        public RequestHandlerAttribute(int priority) : base(null, DispatchKind.Request, priority,
            ChoreScheme.MultipleManaged, false) { }

        public RequestHandlerAttribute(object filter, int priority) : base(filter, DispatchKind.Request, priority,
            ChoreScheme.MultipleManaged, false) { }

        /// <summary>
        /// Scheme-only form; priority stays at the default 3000.
        /// </summary>
        public RequestHandlerAttribute(ChoreScheme scheme) : base(null, DispatchKind.Request,
            3000, scheme, false) { }

        public RequestHandlerAttribute(object filter, ChoreScheme scheme) : base(filter, DispatchKind.Request,
            3000, scheme, false) { }

        public RequestHandlerAttribute(HandlerPriority priority, ChoreScheme scheme) : base(null, DispatchKind.Request,
            (int) priority, scheme, false) { }

        public RequestHandlerAttribute(object filter, HandlerPriority priority,
            ChoreScheme scheme) : base(filter, DispatchKind.Request, (int) priority, scheme, false) { }

        public RequestHandlerAttribute(int priority, ChoreScheme scheme) : base(null, DispatchKind.Request, priority,
            scheme, false) { }

        public RequestHandlerAttribute(object filter, int priority, ChoreScheme scheme) : base(filter,
            DispatchKind.Request, priority, scheme, false) { }

        /// <summary>
        /// Debug-capable form for request handlers; every other Request overload passes false.
        /// </summary>
        public RequestHandlerAttribute(object filter, int priority, ChoreScheme scheme,
            bool debug) : base(filter, DispatchKind.Request, priority, scheme, debug) { }
    }
}
