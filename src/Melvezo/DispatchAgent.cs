/*
 * Wraps one object and routes messages to its handler methods, grouped by the message's runtime
 * type. The constructor records the object's identity, then Parse builds one HandlerGroup per
 * message type from the class info. Only plain Dispatch-kind handlers are kept: those returning
 * IEnumerator or bool and those using the Thread scheme are skipped. Each group holds at most one
 * general handler plus one handler per filter value. IsHandleable reports whether a message would
 * reach any of them, Dispatch invokes them, and Dispose clears the identity but leaves the groups
 * in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Melvezo
{
    public class DispatchAgent : IDispatchAgent
    {
        /// <summary>
        /// Keyed by exact runtime type, and lookups use msg.GetType(), so a message of a derived
        /// type does not reach handlers registered for its base type.
        /// </summary>
        private Dictionary<Type, HandlerGroup> groups = new Dictionary<Type, HandlerGroup>();

        public bool IsValid { get; private set; }

        public object Raw { get; private set; }

        public IdKey Id { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// Binds the plain dispatch handlers of obj (from its class info) under id and name.
        /// </summary>
        public DispatchAgent(object obj, IdKey id, string name, DispatcherRegistry.ClassInfo classInfo)
        {
            Raw = obj;
            Id = id;
            Name = name;
            IsValid = true;
            // Parse must run after Raw is set, because each handler delegate is created against
            // Raw.
            Parse(classInfo);
        }

        public bool IsHandleable(MessageCore msg, object filter)
        {
            var type = msg.GetType();
            var hasOrg = groups.TryGetValue(type, out var group);

            if (!hasOrg)
                return false;

            if (group.GeneralHandler != null)
                return true;

            // With a null filter, only a general handler makes the message handleable.
            return filter != null && group.FilteredHandler.GetOrDefault(filter) != null;
        }

        public bool Dispatch(MessageBase msg, object filter)
        {
            // The filter is written onto the message before the lookup, so it stays set even when
            // Dispatch returns false.
            msg.Filter = filter;

            var type = msg.GetType();
            var hasOrg = groups.TryGetValue(type, out var group);

            if (!hasOrg)
                return false;

            // The filtered handler runs before the general one; with both registered for filter F,
            // one Dispatch calls both in that order.
            if (filter != null)
            {
                var filteredHandler = group.FilteredHandler.GetOrDefault(filter);

                if (filteredHandler != null)
                    filteredHandler.Invoke(msg);
            }
            if (group.GeneralHandler != null)
                group.GeneralHandler.Invoke(msg);

            // Returns true whenever a group exists for the type, even if no handler matched the
            // filter and nothing was invoked.
            return true;
        }

        public void Dispose()
        {
            IsValid = false;
            Raw = null;
            Id = IdKey.Invalid;
            Name = null;
        }

        private void Parse(DispatcherRegistry.ClassInfo classInfo)
        {
            foreach (var handlerInfo in classInfo.Handlers)
            {
                if (handlerInfo.Attribute.Desc.Kind != DispatchKind.Dispatch)
                    continue;

                if (handlerInfo.MethodInfo.ReturnType == typeof(System.Collections.IEnumerator))
                    continue;

                if (handlerInfo.MethodInfo.ReturnType == typeof(bool))
                    continue;

                if (handlerInfo.Attribute.Desc.Scheme == ChoreScheme.Thread)
                    continue;

                if (!groups.TryGetValue(handlerInfo.MessageType, out var group))
                {
                    group = new HandlerGroup {MessageType = handlerInfo.MessageType,};
                    groups.Add(group.MessageType, group);
                }

                var filter = handlerInfo.Attribute.Filter;

                // When either flag is set, the attribute's own filter is dropped and the method is
                // bound as the general handler.
                if (handlerInfo.Attribute.HasOverrideFilter || handlerInfo.Attribute.HasThisFilter)
                    filter = null;

                var handler = ArgCastedActionCreator.Create(handlerInfo.MessageType);
                var action = DispatcherRegistry.CreateHandler(Raw, handlerInfo.MethodInfo, handlerInfo.MessageType);
                handler.Setup(action);

                if (filter != null)
                {
                    // The filter is compared by its own equality and hash; a second handler with
                    // an equal filter is logged and skipped.
                    if (!group.FilteredHandler.TryAdd(filter, handler))
                    {
                        Debug.LogError($"DispatchAgent.Parse(): Handler duplicated: {handlerInfo.MethodInfo.DumpString()}");

                        continue;
                    }
                }
                else
                {
                    // The first general handler in classInfo.Handlers order wins; later ones are
                    // logged and ignored.
                    if (group.GeneralHandler != null)
                    {
                        Debug.LogError($"DispatchAgent.Parse(): Handler duplicated: {handlerInfo.MethodInfo.DumpString()}");

                        continue;
                    }

                    group.GeneralHandler = handler;
                }
            }
        }

        private class HandlerGroup
        {
            public Type MessageType;

            public IArgCastedAction GeneralHandler;

            public Dictionary<object, IArgCastedAction> FilteredHandler = new Dictionary<object, IArgCastedAction>();
        }
    }
}
