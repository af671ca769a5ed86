public partial class UpgradeDifferenceIndicator
{
    // Seconds of each phase: the enlarged value, the pause on it, then the fade of the whole.
    public float EnlargedDuration = 0.3f;
    public float IdleDuration = 0.5f;
    public float MainFadeDuration = 0.3f;
}
