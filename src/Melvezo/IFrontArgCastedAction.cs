/*
 * Invoke takes the object to cast first, then one typed argument.
 */
namespace Melvezo
{
    public interface IFrontArgCastedAction<TArg1> : IArgCastedActionBase
    {
        void Invoke(object argToCast, TArg1 arg1);
    }
}
