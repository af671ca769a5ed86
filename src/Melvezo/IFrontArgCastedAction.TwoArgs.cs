/*
 * Invoke takes the object to cast first, then two typed arguments.
 */
namespace Melvezo
{
    public interface IFrontArgCastedAction<TArg1, TArg2> : IArgCastedActionBase
    {
        void Invoke(object argToCast, TArg1 arg1, TArg2 arg2);
    }
}
