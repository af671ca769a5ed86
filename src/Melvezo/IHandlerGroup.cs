/*
 * Handler group for one Type, kept per filter object: Setup binds a HandlerPool, and Handle runs
 * the handlers on a receiver, returning a HandleResult.
 */
using System;
using System.Collections.Generic;

namespace Melvezo
{
    public interface IHandlerGroup
    {
        Type Type { get; }
        List<object> Filters { get; }

        void Setup(HandlerPool pool);

        HandleResult Handle(object receiver, MessageCore msg);

        bool Register(Delegate dg, object filter, HandlerDesc desc);
        bool IsRegistered(Delegate dg, object filter, HandlerDesc desc);
        /// <summary>
        /// Unregister takes a DelegateInfo, whereas Register and IsRegistered take the Delegate
        /// itself.
        /// </summary>
        bool Unregister(DelegateInfo dgInfo, object filter, HandlerDesc desc);

        bool UnregisterAllByFilter(object filter);
        List<HandlerBase> GetHandlerList(object filter);
    }
}
