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
        // A plain call of the handlers, the same as Dispatch.
        Call = Dispatch,
    }
}
