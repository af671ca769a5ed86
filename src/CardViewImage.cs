/*
 * Shows a card as a rendered texture on a UI RawImage, with optional shadow, glow, grayscale, back
 * side and ability-tag label. Set looks up the card's view data and skips rendering when the card
 * name, view-data key and level match the last request. Otherwise it sends a render request to
 * CardViewImageRenderModule, and the reply handler applies the texture and fades out the loading
 * overlay. Shadow and glow appear only when both the caller's flag and the HandGlowing graphics
 * setting are on; that setting is read in Awake and updated on config broadcasts. A language
 * change resends the last request.
 */
using EvtaRel;
using EvtaRel.Data;
using static ZenviRen.Data.DB;
using DG.Tweening;
using DG.Tweening.Core;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen;
using ZenviRen.AssetBundle;
using ZenviRen.Localization;
using Melvezo;
using Sirenix.OdinInspector;


[ExecuteInEditMode]
public class CardViewImage : CardView
{
	[SerializeField] CardViewType viewType;
	[SceneObject("./Shadow")] Image shadow;
	[SceneObject("./Glow")] Image glow;
	[SceneObject("./Image")] RawImage image;
	[SceneObject("./Image")] UIEffect effect;
	[SceneObject("./Loading")] RawImage loading;	
	[SceneObject("./BackSide")] Image backSide;	
	Image watchedCardMarker;
	Text attackInfoText;

	/// <summary>
	/// These flags keep the caller's requested visibility so it can be reapplied when the glow
	/// setting changes.
	/// </summary>
	bool visibleShadow;
	bool visibleGlow;
	bool visibleWatchMarker;
	bool glowEnabled;
	bool shadowEnabled;
	/// <summary>
	/// A UV rect covering the whole texture, restored whenever a new texture arrives.
	/// </summary>
	static readonly Rect defaultRect = new Rect(Vector2.zero, Vector2.one);
	/// <summary>
	/// dataTemp, viewDataTemp and levelTemp record the last request that was sent, for the skip
	/// check in Set and for resending on a language change.
	/// </summary>
	CardData dataTemp;
	CardViewData viewDataTemp;
	/// <summary>
	/// Starts at -1 so no real level matches it before the first Set.
	/// </summary>
	int levelTemp = -1;
	Tweener glowTween;
	Tweener grayscaleTween;

	protected CardData Data;
	protected int Level;

	public override CardViewType ViewType => viewType;
	[ShowInInspector]
	public override bool IsGrayscale
	{
		get { return effect != null && effect.UseGrayscale; }
		set { if (effect) SetGrayscale(value); }
	}
	[ShowInInspector]
	public override bool IsBackSide
	{
		get { return backSide != null && backSide.IsActive(); }
		set { if (backSide) backSide.SetActive(value); }
	}
	[ShowInInspector]
	public override bool VisibleShadow
	{
		get { return shadow != null && visibleShadow; }
		set
		{
			visibleShadow = value;
			if (shadow)
				shadow.SetActive(value && shadowEnabled);
		}
	}
	[ShowInInspector]
	public override bool VisibleGlow
	{
		get { return glow != null && visibleGlow; }
		set
		{
			visibleGlow = value;
			if (glow)
				glow.SetActive(value && glowEnabled);
		}
	}
	[ShowInInspector]
	public override bool VisibleWatchMarker
	{
		get => visibleWatchMarker;
		set
		{
			visibleWatchMarker = value;
			if (watchedCardMarker == null) return;
			watchedCardMarker.gameObject.SetActive(visibleWatchMarker);
		}
	}
	public bool IsLoading { get { return loading != null && loading.IsActive(); } }

	protected override void Awake()
	{
		base.Awake();

		bool isGlow = GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.HandGlowing).GetValueBool();
		glowEnabled = shadowEnabled = isGlow;

		attackInfoText = transform.FindChildByName<Text>("AttackInfoText");
		watchedCardMarker = transform.FindChildByPath<Image>("MyCardMarking/Icon_ShowMyCard");
	}

	public override void Set(CardData data, int level = 1, int aIPenaltyAddStatRatioAIPenalty = 0)
	{
		// A non-empty tempImage is used instead of the card name to find the view data.
		CardViewData viewData = CardDataRepository.FindCardViewData(!data.tempImage.IsNullOrEmpty() ? data.tempImage : data.name, viewType);
		string currentCard = dataTemp != null ? dataTemp.name : string.Empty;
		string pendingCard = data != null ? data.name : string.Empty;
		string currentViewData = viewDataTemp?.Key ?? string.Empty;
		string pendingViewData = viewData != null ? viewData.Key : string.Empty;
		int dataHash = data.Hash;
		int dataTranslateHash = data.TranslateHash;
		int viewDataHash = viewData != null ? viewData.Hash : 0;
		// High resolution is requested only once the HQ asset bundles report ready.
		bool isHQ = AssetBundleManager.IsHQReady;
		CardDataImageResolution imageResolutionType = isHQ
			? CardDataImageResolution.High
			: CardDataImageResolution.Low;

		if (attackInfoText != null)
		{
			if (data.AbilityTag != null && data.AbilityTag != AbilityTag.None)
			{
				string localKey = string.Format("AbilityTag/{0}", data.AbilityTag);
				attackInfoText.CheckDefaultFont().text = ZenviRen.Data.DB.LocalizationDataRepository.TranslateText(localKey);
			}
			else
			{
				attackInfoText.CheckDefaultFont().text = string.Empty;
			}

			// The label is hidden whenever the translated text is empty.
			attackInfoText.gameObject.SetActive(!attackInfoText.text.IsNullOrEmpty());
		}

		// The label above is refreshed even when this check returns. For example, calling Set
		// twice with the same card at level 2 sends only one render request.
		if (currentCard == pendingCard && currentViewData == pendingViewData && levelTemp == level)
			return;

		dataTemp = data;
		Data = data;
		Level = level;
		viewDataTemp = viewData;
		levelTemp = level;
		CardViewImageRenderModule.RenderRequest req = new CardViewImageRenderModule.RenderRequest(
			this, viewType, data, viewData, level, dataHash, dataTranslateHash, viewDataHash, imageResolutionType);
		req.Request(this);

		// If Request leaves no texture, the loading overlay stays up until the reply handler hides
		// it.
		if (req.Texture == null)
			ShowLoadingImage();
	}
	public void SetActiveAbilityTag(bool isActive)
	{
		if (attackInfoText != null)
			attackInfoText.SetActive(isActive);
	}
	public void SetEnableAbilityTag(bool isEnabled)
	{
		if (attackInfoText != null)
			attackInfoText.enabled = isEnabled;
	}

	public override void SetFade(float glowDuration, Ease glowEase, float syncTime = 0)
	{
		// The infinite yoyo tween is built once, so the duration and ease of later calls are
		// ignored and only syncTime is applied.
		if (glowTween == null)
			glowTween = glow.DOFade(0.0f, glowDuration).SetEase(glowEase).SetLoops(-1, LoopType.Yoyo);
		glowTween.Goto(syncTime, andPlay: true);
	}
	public override CardInfo GetCardInfo()
	{
		return new CardInfo(Data.name, Level);
	}

	[ReplyHandler]
	IEnumerator Handler(CardViewImageRenderModule.RenderRequest req)
	{
		// Replies for a card other than the most recently set one are dropped, because Set may
		// have been called again while rendering was pending.
		if (req.Data.name == dataTemp.name)
		{
			image.texture = req.Texture;
			image.uvRect = defaultRect;
			if (loading.IsActive())
			{
				// The overlay alpha falls from 1 to 0 over 0.05 seconds with cubic-in easing,
				// stepping once per update.
				TimeTracker tracker = TimeTracker.Create(0.05f, ClockType.DateTime);
				while (tracker.IsIntervalOver == false)
				{
					float intervalRate01 = tracker.IntervalRate01.CubicIn();
					float newAlpha = Mathf.Lerp(1.0f, 0.0f, intervalRate01);
					loading.color = loading.color.OverrideAlpha(newAlpha);
					yield return WaitFor.Update();
				}
			}
			loading.SetActive(false);
		}
	}

	[Handler]
	void Handler(GraphicsConfigModule.GraphicsConfigChangedBroadcast msg)
	{
		if (msg.ConfigType == GraphicsConfigModule.ConfigType.HandGlowing)
		{
			// While grayscale is on, the shadow and glow stay as they are and the new flags are
			// not stored.
			if (IsGrayscale) return;
			bool isGlow = msg.ConfigValue.GetValueBool();
			shadowEnabled = isGlow;
			glowEnabled = isGlow;
			if (shadow)
				shadow.SetActive(visibleShadow && shadowEnabled);
			if (glow)
				glow.SetActive(visibleGlow && glowEnabled);
		}
	}

	void ShowLoadingImage()
	{
		loading.SetActive(true);
		loading.color = loading.color.OverrideAlpha(1.0f);
	}

	void SetGrayscale(bool enable)
	{
		// The effect is switched on before the tween so the strength change is visible; OnComplete
		// then sets the final state, so disabling drops the flag only after strength reaches 0.
		effect.UseGrayscale = true;

		if (grayscaleTween != null)
			grayscaleTween.Kill();

		if (Application.isPlaying)
		{
			float strengthTarget = enable ? 1.0f : 0.0f;
			grayscaleTween = DOTween.To(
				getter: () => effect.GrayscaleStrength,
				setter: (strength) => effect.GrayscaleStrength = strength,
				endValue: strengthTarget,
				duration: PresentationDataRepository.Data.PlayerHand.GlowTime * 0.5f
			).OnComplete(() => effect.UseGrayscale = enable);
		}
		else
		{
			// Outside play mode the change is applied at once, without a tween.
			effect.UseGrayscale = enable;
		}
	}

	[Handler]
	void OnChangeLanguage(ChangeLanguageMessage msg)
	{
		// Nothing is resent until Set has stored both the card and its view data.
		if (dataTemp == null) return;
		if (viewDataTemp == null) return;
		// The hashes are read again from the stored card and passed with the stored level and view
		// data.
		int dataHash = dataTemp.Hash;
		int dataTranslateHash = dataTemp.TranslateHash;
		CardDataImageResolution imageResolutionType = AssetBundleManager.IsHQReady
			? CardDataImageResolution.High
			: CardDataImageResolution.Low;
		CardViewImageRenderModule.RenderRequest req = new CardViewImageRenderModule.RenderRequest(
			this, viewType, dataTemp, viewDataTemp, levelTemp, dataHash, dataTranslateHash, viewDataTemp.Hash, imageResolutionType);
		req.Request(this);

		if (req.Texture == null)
			ShowLoadingImage();
	}
}
