/*
 * Returns TRet; the object to cast precedes two typed arguments.
 */
namespace Melvezo
{
    public interface IFrontArgCastedFunc<TArg1, TArg2, TRet> : IArgCastedActionBase
    {
        TRet Invoke(object argToCast, TArg1 arg1, TArg2 arg2);
    }
}
