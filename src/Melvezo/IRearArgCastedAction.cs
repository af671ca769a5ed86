/*
 * Invoke takes one typed argument first, then the object to cast.
 */
namespace Melvezo
{
    public interface IRearArgCastedAction<TArg1> : IArgCastedActionBase
    {
        void Invoke(TArg1 arg1, object argToCast);
    }
}
