/*
 * Exposes a Dispatcher through a read-only property.
 */
namespace Melvezo
{
    public interface IDispatcherHolder
    {
        Dispatcher Dispatcher { get; }
    }
}
