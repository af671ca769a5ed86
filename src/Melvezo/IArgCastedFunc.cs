/*
 * Like IArgCastedAction, except that Invoke returns a TRet result.
 */
namespace Melvezo
{
    public interface IArgCastedFunc<TRet> : IArgCastedActionBase
    {
        TRet Invoke(object argToCast);
    }
}
