namespace Melvezo
{
    /// <summary>
    /// Common base of the IResettableEntity interfaces: pooled entities set up by Setup(...) on spawn
    /// and cleaned up when they go back to the pool.
    /// </summary>
    public interface IResettableEntityBase : IEntityBase
    {
    }
}
