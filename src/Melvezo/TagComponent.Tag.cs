namespace Melvezo
{
    public partial class TagComponent
    {
        /// <summary>
        /// Any object attached to the GameObject by SetTag.
        /// </summary>
        public object Tag;
    }
}
