namespace Melvezo
{
    public partial class UIEventPrefix
    {
        /// <summary>
        /// Prefix for the filters of the UI events below; empty means the GameObject's name.
        /// </summary>
        public string EventName;
    }
}
