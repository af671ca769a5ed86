/*
 * Root entity contract with a single Cleanup method.
 */
namespace Melvezo
{
    public interface IEntityBase
    {
        void Cleanup();
    }
}
