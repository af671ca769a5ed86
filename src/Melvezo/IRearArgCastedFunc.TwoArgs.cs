/*
 * Returns TRet; two typed arguments precede the object to cast.
 */
namespace Melvezo
{
    public interface IRearArgCastedFunc<TArg1, TArg2, TRet> : IArgCastedActionBase
    {
        TRet Invoke(TArg1 arg1, TArg2 arg2, object argToCast);
    }
}
