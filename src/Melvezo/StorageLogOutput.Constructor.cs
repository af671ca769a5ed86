using System.Runtime.CompilerServices;

namespace Melvezo {
public partial class StorageLogOutput
{
    /// <summary>
    /// Keeps the last capacity log entries.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public StorageLogOutput(int capacity = 200)
    {
        Capacity = capacity;
        Entries = new Lines<LogEntry>(capacity);
    }
}
}
