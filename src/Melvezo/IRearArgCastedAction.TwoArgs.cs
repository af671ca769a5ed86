/*
 * Invoke takes two typed arguments first, then the object to cast.
 */
namespace Melvezo
{
    public interface IRearArgCastedAction<TArg1, TArg2> : IArgCastedActionBase
    {
        void Invoke(TArg1 arg1, TArg2 arg2, object argToCast);
    }
}
