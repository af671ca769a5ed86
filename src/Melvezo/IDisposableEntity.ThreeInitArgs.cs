/*
 * Disposable entity whose Initialize takes three typed arguments.
 */
namespace Melvezo
{
    public interface IDisposableEntity<T1, T2, T3> : IDisposableEntityBase
    {
        void Initialize(T1 arg1, T2 arg2, T3 arg3);
    }
}
