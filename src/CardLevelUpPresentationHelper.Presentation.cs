using ZenviRen.CardLevelUpScene;

public partial class CardLevelUpPresentationHelper
{
    /// <summary>
    /// The presentation instantiated from prefabPath.
    /// </summary>
    private CardLevelUpPresentation presentation;
}
