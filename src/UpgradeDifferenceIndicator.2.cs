public partial class UpgradeDifferenceIndicator
{
    // Seconds of each phase: the enlarged value, the pause on it, then the fade of the whole.
    private const float EnlargedDuration = 0.3f;
    private const float IdleDuration = 0.5f;
    private const float MainFadeDuration = 0.3f;
}
