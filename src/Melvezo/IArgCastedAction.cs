/*
 * The base interface exposes DelegateType, IsSetuped and Setup; Invoke passes a single object
 * argument to be cast.
 */
using System;

namespace Melvezo
{
    public interface IArgCastedAction : IArgCastedActionBase
    {
        void Invoke(object argToCast);
    }

    public interface IArgCastedActionBase
    {
        Type DelegateType { get; }
        bool IsSetuped { get; }
        void Setup(object method);
    }
}
