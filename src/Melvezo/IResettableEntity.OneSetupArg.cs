/*
 * Resettable entity whose Setup takes one typed argument.
 */
namespace Melvezo
{
    public interface IResettableEntity<T1> : IResettableEntityBase
    {
        void Setup(T1 arg1);
    }
}
