public partial class RandomBoxPresentationHelper
{
    /// <summary>
    /// Neither field is serialized, so both must be assigned in code.
    /// </summary>
    private RandomBoxIntroPresentation introPresentation;
    private RandomBoxMainPresentation mainPresentation;
}
