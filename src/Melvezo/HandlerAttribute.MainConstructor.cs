namespace Melvezo
{
    public partial class HandlerAttribute
    {
        /// <summary>
        /// The constructor every other one chains to. A filter of FilterKeyword.THIS stands for the
        /// listening object itself; a filter path starting with "./" is relative to the local
        /// dispatcher node, so the handler is registered there (Local).
        /// </summary>
        public HandlerAttribute(object filter, DispatchKind kind, int priority, ChoreScheme scheme, bool debug)
        {
            if (filter is string path)
            {
                if (path == FilterKeyword.THIS)
                {
                    HasThisFilter = true;
                    filter = null;
                }
                else if (path.StartsWith(LOCAL_PATH_START))
                {
                    Local = true;
                }
            }

            Filter = filter;
            Desc = HandlerDesc.From(priority, scheme, kind);
            Desc.Debug = debug;
        }
    }
}
