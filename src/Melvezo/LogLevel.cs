/*
 * Log severities ordered from Info at 0 to Critical at 3.
 */
namespace Melvezo
{
    public enum LogLevel
    {
        Info,
        Warning,
        Error,
        Critical,
    }
}
