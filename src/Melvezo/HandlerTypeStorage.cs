/*
 * HandlerTypeStorage maps a message type to three delegate types that handle it: an Action, a
 * bool-returning Func and an IEnumerator-returning Func. The maps are static and shared by all
 * callers, so the instance constructor holds no state.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public class HandlerTypeStorage
    {
        static private Dictionary<Type, Type> handlerMap = new Dictionary<Type, Type>();
        static private Dictionary<Type, Type> chainHandlerMap = new Dictionary<Type, Type>();
        static private Dictionary<Type, Type> choreHandlerMap = new Dictionary<Type, Type>();
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HandlerTypeStorage()
        {
        }

        /// <summary>
        /// Must be called for a message type before any lookup finds it. For example,
        /// Prepare&lt;int&gt;() maps int to Action&lt;int&gt;, Func&lt;int,bool&gt; and
        /// Func&lt;int,IEnumerator&gt;. Calling it twice writes the same entries again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void Prepare<T>()
        {
            handlerMap[typeof(T)] = typeof(Action<T>);
            chainHandlerMap[typeof(T)] = typeof(Func<T, bool>);
            choreHandlerMap[typeof(T)] = typeof(Func<T, System.Collections.IEnumerator>);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public Type GetHandlerType(Type messageType)
        {
            // Returns whatever GetOrDefault gives for a type that Prepare never saw.
            return handlerMap.GetOrDefault(messageType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public Type GetChainHandlerType(Type messageType)
        {
            return chainHandlerMap.GetOrDefault(messageType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public Type GetChoreHandlerType(Type messageType)
        {
            return choreHandlerMap.GetOrDefault(messageType);
        }
    }
}
