/*
 * Receives an OnLateDestroyed callback, which takes no arguments and returns nothing.
 */
namespace Melvezo
{
    public interface ILateDestroyed
    {
        void OnLateDestroyed();
    }
}
