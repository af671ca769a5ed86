namespace Melvezo
{
    /// <summary>
    /// A module that survives GameSystem.UnregisterAllModules() and is removed only when the system
    /// modules are unregistered too.
    /// </summary>
    public interface ISystemModule : IModule
    {
    }
}
