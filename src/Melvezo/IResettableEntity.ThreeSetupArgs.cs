/*
 * Resettable entity whose Setup takes three typed arguments.
 */
namespace Melvezo
{
    public interface IResettableEntity<T1, T2, T3> : IResettableEntityBase
    {
        void Setup(T1 arg1, T2 arg2, T3 arg3);
    }
}
