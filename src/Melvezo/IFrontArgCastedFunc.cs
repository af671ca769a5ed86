/*
 * Returns TRet; the object to cast precedes one typed argument.
 */
namespace Melvezo
{
    public interface IFrontArgCastedFunc<TArg1, TRet> : IArgCastedActionBase
    {
        TRet Invoke(object argToCast, TArg1 arg1);
    }
}
