/*
 * Disposable entity whose Initialize takes two typed arguments.
 */
namespace Melvezo
{
    public interface IDisposableEntity<T1, T2> : IDisposableEntityBase
    {
        void Initialize(T1 arg1, T2 arg2);
    }
}
