namespace Melvezo
{
    /// <summary>
    /// Common base of the IDisposableEntity interfaces: entities made by Initialize(...) and done
    /// with by Cleanup.
    /// </summary>
    public interface IDisposableEntityBase : IEntityBase
    {
    }
}
