/*
 * Resettable entity whose Setup takes two typed arguments.
 */
namespace Melvezo
{
    public interface IResettableEntity<T1, T2> : IResettableEntityBase
    {
        void Setup(T1 arg1, T2 arg2);
    }
}
