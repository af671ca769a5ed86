namespace Melvezo
{
    /// <summary>
    /// Default is Dispatch.
    /// </summary>
    public enum DispatchKind
    {
        Dispatch,
        Request,
        Reply,
        Default = Dispatch,
    }
}
