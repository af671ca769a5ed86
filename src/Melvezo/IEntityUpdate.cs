/*
 * Entity contract that adds Update to Cleanup.
 */
namespace Melvezo
{
    public interface IEntityUpdate : IEntityBase
    {
        void Update();
    }
}
