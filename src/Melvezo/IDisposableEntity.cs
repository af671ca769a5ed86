/*
 * Disposable entity whose Initialize takes no arguments.
 */
namespace Melvezo
{
    public interface IDisposableEntity : IDisposableEntityBase
    {
        void Initialize();
    }
}
