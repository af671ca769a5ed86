/*
 * Returns TRet; one typed argument precedes the object to cast.
 */
namespace Melvezo
{
    public interface IRearArgCastedFunc<TArg1, TRet> : IArgCastedActionBase
    {
        TRet Invoke(TArg1 arg1, object argToCast);
    }
}
