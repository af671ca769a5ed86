public partial class CardLevelUpPresentationHelper
{
    /// <summary>
    /// Resources path of the presentation prefab, loaded from EffectPrefabPool in the constructor.
    /// </summary>
    private readonly string prefabPath = "Prefab/Presentation/CardLevelUpPresentation/CardLevelUpPresentation";

    /// <summary>
    /// Creates the presentation with no parent and sets it up. It then registers the helper so the
    /// Handler methods receive messages. IsPlaying stays false until StartPresentation.
    /// </summary>
    public CardLevelUpPresentationHelper(string cardName, System.Action onComplete, System.Action mustComplete,
        int beforeLevel, int afterLevel, int beforeUserLevel, int beforeUserValue, int rewardExp)
    {
        this.onComplete = onComplete;
        this.mustComplete = mustComplete;
        presentation = ZenviRen.Presentation.EffectPrefabPool.Instantiate(prefabPath, (UnityEngine.Transform)null)
            .GetComponent<ZenviRen.CardLevelUpScene.CardLevelUpPresentation>();
        presentation.Setup(cardName, beforeLevel, afterLevel, beforeUserLevel, beforeUserValue, rewardExp);
        Melvezo.GameSystem.RegisterObject(this);
    }

    public bool IsPlaying { get; private set; }

    public void StartPresentation()
    {
        IsPlaying = true;
        presentation.StartPresentation();
    }

    private System.Action onComplete;

    private System.Action mustComplete;
    
    [Melvezo.Handler]
    void OnHandle(CardLevelUpPresentationHelper.PresentationCompleted msg)
    {
        this.SafeEnd();
        ZenviRen.Sound.SoundModule.ReturnToMenuPlaylist(true);
        onComplete?.Invoke();
    }

    [Melvezo.Handler]
    void OnHandle(CardLevelUpPresentationHelper.PresentationInterrupted msg)
    {
        this.SafeEnd();
    }

    void SafeEnd()
    {
        // This guard means only the first completed or interrupted message after StartPresentation
        // unregisters and dispatches an end. Later messages, or ones that come before the start,
        // do nothing here.
        if (this.IsPlaying == false) return;
        this.IsPlaying = false;
        Melvezo.GameSystem.UnregisterObject(this);

        // PresentationEnd carries mustComplete so whoever receives it can run it.
        new ZenviRen.Presentation.PresentationEnd { MustComplete = mustComplete }.Dispatch();
    }


    public class PresentationCompleted : Melvezo.MessageBase
    {
    }

    public class PresentationInterrupted : Melvezo.MessageBase
    {
    }
}
