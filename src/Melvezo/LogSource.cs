namespace Melvezo
{
    /// <summary>
    /// Whether a log came from Unity or from the debug system.
    /// </summary>
    public enum LogSource
    {
        Unity,
        DebugSystem,
        // The logger's own messages; not echoed to the Unity console.
        InternalLog,
    }
}
