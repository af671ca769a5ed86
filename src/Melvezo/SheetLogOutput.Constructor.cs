using System.Runtime.CompilerServices;

namespace Melvezo
{
public partial class SheetLogOutput
{
    /// <summary>
    /// Posts log entries to the sheet web app at url, tagged with id (the device id when null).
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SheetLogOutput(string url, string id = null)
    {
        Url = url;
        Id = id ?? UnityEngine.SystemInfo.deviceUniqueIdentifier;
        UrlEncodedThreshold = 1024;
    }
}
}
