/*
 * Disposable entity whose Initialize takes one typed argument.
 */
namespace Melvezo
{
    public interface IDisposableEntity<T1> : IDisposableEntityBase
    {
        void Initialize(T1 arg1);
    }
}
