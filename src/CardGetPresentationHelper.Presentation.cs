using ZenviRen.CardGetScene;

public partial class CardGetPresentationHelper
{
    /// <summary>
    /// The presentation instantiated from the action or character prefab.
    /// </summary>
    private CardGetPresentation presentation;
}
