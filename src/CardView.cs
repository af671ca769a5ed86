/*
 * Abstract base for card views. Subclasses supply the visual flags, data binding, card info and
 * view type, while this base owns a Dispatcher and registers once with GameSystem. Awake calls
 * Initialize, which returns early if already registered or if GameSystem is not ready. A view
 * created too early therefore stays unregistered until Initialize runs again, and OnInitialize
 * runs only after registration succeeds. OnDestroy unregisters only after a registration and
 * always cleans up the Dispatcher.
 */
using System;
using Melvezo;
using EvtaRel;
using EvtaRel.Data;
using ZenviRen.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using static ZenviRen.Data.DB;
using ZenviRen.AssetBundle;

public abstract class CardView : UIBehaviour, IDispatcherHolder
{
    public Dispatcher  Dispatcher = new Dispatcher();

    [NonSerialized]
    private bool isInitialized;

    public abstract bool IsGrayscale
    {
        get;
        set;
    }

    public abstract bool IsBackSide
    {
        get;
        set;
    }

    public abstract bool VisibleShadow
    {
        get;
        set;
    }

    public abstract bool VisibleGlow
    {
        get;
        set;
    }

    public abstract bool VisibleWatchMarker
    {
        get;
        set;
    }

    /// <summary>
    /// The base only logs a warning, and subclasses override it to animate.
    /// </summary>
    public virtual void SetFade(float glowDuration, Ease glowEase, float syncTime = 0)
    {
        Debug.LogWarning("SetFade Not supported. " + gameObject.name);
    }

    public abstract void Set(CardData data, int level = 1, int aIPenaltyAddStatRatioAIPenalty = 0);

    public abstract CardInfo GetCardInfo();

    public abstract CardViewType ViewType
    {
        get;
    }

    protected override void Awake()
    {
        this.Initialize();
    }

    protected override void OnEnable()
    {
    }

    protected override void OnDestroy()
    {
        if (GameSystem.IsInitialized && isInitialized)
        {
            GameSystem.UnregisterObject(this);
        }

        Dispatcher.Cleanup();
    }

    Dispatcher IDispatcherHolder.Dispatcher
    {
        get { return Dispatcher; }
    }

    protected void Initialize()
    {
        if (isInitialized == true)
        {
            return;
        }
        if (GameSystem.IsInitialized == false)
        {
            return;
        }
        Dispatcher.RegisterMethods(this);
        GameSystem.RegisterObject(this);
        isInitialized = true;

        OnInitialize();
    }

    protected virtual void OnInitialize()
    {
    }

    /// <summary>
    /// Takes the stored face position, scales it by the view's character scale and adds its offset.
    /// It then shifts the result by the rect center and converts it to world space. For example,
    /// face (10,20), scale (2,2), offset (5,0) and center (0,-50) give local point (25,-10).
    /// </summary>
    public Vector3 GetFaceWorldPosition()
    {
        string cardView = GetCardInfo().CardName;
        // "Me" is swapped for the player's avatar name through the ref argument before both
        // lookups.
        if (cardView == "Me")
        {
            AssetBundleManager.FindPlayerAvatarName(ref cardView);
        }
        CardViewData data = CardDataRepository.FindCardViewData(cardView, this.ViewType);

        var offset = data.CharacterOffset.ToVector2();
        var scale = data.CharacterScale.ToVector2();
        var pos = CardDataRepository.FindCardViewFaceData(cardView).FacePosition.ToVector2();
        
        Vector3 pivot = Vector2.Scale(pos, scale) + offset;

        var rectTransform = gameObject.GetComponent<RectTransform>();

        pivot.x += rectTransform.rect.center.x;
        pivot.y += rectTransform.rect.center.y;

        return transform.TransformPoint(pivot);
    }
}
