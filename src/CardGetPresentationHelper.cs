/*
 * Shows the card-get presentation. The constructor removes any gyro module, chooses the action or
 * character prefab from the card's type, instantiates and sets it up, then registers the helper
 * for messages. StartPresentation marks it playing and starts the prefab. A completed or an
 * interrupted message ends it through SafeEnd, which unregisters the helper once and dispatches
 * PresentationEnd carrying mustComplete. Only completion also returns to the menu playlist and
 * invokes onComplete.
 */
using System;
using ZenviRen;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using EvtaRel.Data;
using Melvezo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class CardGetPresentationHelper
{
    private readonly string actionPrefab = "Prefab/Presentation/CardGetPresentation/ActionCardGetPresentation";
    private readonly string characterPrefab = "Prefab/Presentation/CardGetPresentation/CharacterCardGetPresentation";
    private bool _isPlaying;
    private Action onComplete;
    private Action mustComplete;

    public bool IsPlaying
    {
        get => _isPlaying;
        private set => _isPlaying = value;
    }

    public CardGetPresentationHelper(string cardName, Action onComplete, Action mustComplete)
    {
        this.onComplete = onComplete;
        this.mustComplete = mustComplete;
        UnregisterGyroModule();
        var path = IsActionCard(cardName) ? actionPrefab : characterPrefab;
        // The (Transform)null cast selects the Instantiate overload that takes a Transform.
        presentation = EffectPrefabPool.Instantiate(path, (Transform)null).GetComponent<ZenviRen.CardGetScene.CardGetPresentation>();
        presentation.Setup(cardName);
        GameSystem.RegisterObject(this);
    }

    public void StartPresentation()
    {
        IsPlaying = true;

        presentation.StartPresentation();
    }

    [Handler]
    private void OnHandle(PresentationCompleted msg)
    {
        SafeEnd();

        SoundModule.ReturnToMenuPlaylist();
        
        onComplete?.Invoke();
    }

    [Handler]
    private void OnHandle(PresentationInterrupted msg)
    {
        SafeEnd();
    }

    private void SafeEnd()
    {
        // Makes ending happen at most once. If StartPresentation was never called, nothing is
        // unregistered or dispatched here.
        if (!IsPlaying)
            return;

        IsPlaying = false;
        GameSystem.UnregisterObject(this);

        var presentationEnd = new PresentationEnd ();

        presentationEnd.MustComplete = mustComplete;
        
        presentationEnd.Dispatch ();
    }

    private bool IsActionCard(string cardName)
    {
        var cardType = (CardDataRepository.GetCardData(cardName).cardType);

        // Only EventCard counts as an action card; every other type gets the character prefab.
        return (cardType == CardType.EventCard);
    }

    private static void UnregisterGyroModule()
    {
        var gyroModule = GameSystem.FindModule<GyroModule>();

        if (gyroModule != null)
            GameSystem.UnregisterModule(gyroModule);
    }
    
    public class PresentationCompleted : MessageBase {}

    public class PresentationInterrupted : MessageBase {}
}
