/*
 * Resettable entity whose Setup takes no arguments.
 */
namespace Melvezo
{
    public interface IResettableEntity : IResettableEntityBase
    {
        void Setup();
    }
}
