using ZenviRen.DebugMenu;

internal partial class GyroscopeTestBootstrap
{
    private CardViewDetailLayout cardSprite;
    private SearchBox searchBox;
}

internal partial class GyroscopeTestBootstrap
{
    public partial class ChangeCardCall
    {
        /// <summary>
        /// The card to show; empty does nothing.
        /// </summary>
        public string CardName;
    }
}
