/*
 * Handles a message passed in as a plain object.
 */
namespace Melvezo
{
    public interface IThreadedHandler
    {
        void Handle(object msg);
    }
}
