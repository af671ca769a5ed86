/*
 * Abstract card view that lays out a card's character, background or action image and a list of
 * effect objects from a CardData. Set stores the data and calls UpdateSprites, which works one of
 * two ways. It either loads synchronously or, when AsyncMode is on, runs a Chore coroutine. Both
 * paths pick a layout by card type, load each image by trying high resolution first and then
 * fallbacks, and record the resolution they got. Only after that do they look up the card's
 * CardViewData and apply offsets, scales and effects through SetViewData. The async path ends by
 * dispatching AsyncUpdateComplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZenviRen.AssetBundle;
using static ZenviRen.Data.DB;
using EvtaRel;
using EvtaRel.Data;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

public abstract class CardViewLayout : CardView
{
	/// <summary>
	/// Dispatched with DelayedDispatch(0) at the end of the asynchronous load, after view data has
	/// been applied, so listeners can tell which view finished.
	/// </summary>
	public class AsyncUpdateComplete : MessageBase
	{
		public CardViewLayout CardView;
	}

	protected Image CharacterImage;
	protected ResizableImage CharacterResize;

	protected Image ActionImage;

	protected Image BackgroundImage;
	protected ResizableImage BackgroundResize;

	protected Transform FxRoot;
	protected Transform FxPrefab;

	protected Transform BackSide;
	protected Image ShadowImage;
	protected Image GlowImage;

	private bool _visibleWatchMarker;
	private bool _asyncMode;
	/// <summary>
	/// Written by both the synchronous and the asynchronous load paths, and read by the scale
	/// properties to convert between stored and public scale.
	/// </summary>
	private CardDataImageResolution _characterImageResolution;
	private CardDataImageResolution _backgroundImageResolution;
	private CardDataImageResolution _actionImageResolution;

	protected CardData Data;
	protected CardViewData ViewData;
	protected int Level;

	/// <summary>
	/// Created lazily by AddFx, so it stays null until the first effect is added; FxCount reports
	/// null as zero.
	/// </summary>
	[NonSerialized] private List<CardViewFx> fxList;

	/// <summary>
	/// Handle of the running async load; isAsyncUpdating is true only between the coroutine's start
	/// and its last step.
	/// </summary>
	private Chore asyncUpdateSpritesChore;
	private bool isAsyncUpdating;
	/// <summary>
	/// Set in Set to true for every card type except EventCard, then copied onto each new effect.
	/// </summary>
	private bool useExtended;

	public virtual Vector2 CharacterOffset
	{
		get { return CharacterResize.Offset; }
		set { CharacterResize.Offset = value; }
	}

	public virtual Vector2 CharacterScale
	{
		// ResizableImage holds scale relative to the loaded image, so the getter multiplies by the
		// resolution factor and the setter divides by it. For example, if ResolutionScale returned
		// 2, setting (1,1) stores (0.5,0.5) and reading it gives (1,1) back. The resolution must
		// therefore be set before the scale, or the stored value uses the old factor.
		get { return CharacterResize.Scale * CharacterImageResolution.ResolutionScale(); }
		set { CharacterResize.Scale = value / CharacterImageResolution.ResolutionScale(); }
	}

	public virtual Vector2 BackgroundOffset
	{
		get { return BackgroundResize.Offset; }
		set { BackgroundResize.Offset = value; }
	}

	public virtual Vector2 BackgroundScale
	{
		get { return BackgroundResize.Scale * BackgroundImageResolution.ResolutionScale(); }
		set { BackgroundResize.Scale = value / BackgroundImageResolution.ResolutionScale(); }
	}

	public virtual int FxCount
	{
		get { return (fxList == null ? 0 : fxList.Count); }
	}

	public override bool IsBackSide
	{
		// Uses Unity's object-to-bool check, so a missing or destroyed BackSide reads as false and
		// setting is ignored; ShadowImage and GlowImage below follow the same rule.
		get { return (BackSide ? BackSide.GetActiveSelf() : false); }
		set
		{
			if (!BackSide) return;
			BackSide.SetActive(value);
		}
	}

	public override bool VisibleShadow
	{
		get { return (ShadowImage ? ShadowImage.GetActiveSelf() : false); }
		set
		{
			if (!ShadowImage) return;
			ShadowImage.SetActive(value);
		}
	}

	public override bool VisibleGlow
	{
		get { return (GlowImage ? GlowImage.GetActiveSelf() : false); }
		set
		{
			if (!GlowImage) return;
			GlowImage.SetActive(value);
		}
	}

	public override bool IsGrayscale
	{
		// Grayscale is not available here: the getter always returns false, and the setter only
		// logs a warning pointing to CardViewImage.
		get { return DebugNotSupportedPropertyGet(this, "IsGrayscale", false); }
		set { DebugNotSupportedPropertySet(this, "IsGrayscale", value, "Graysclae을 사용하려면 CardViewImage를 사용하세요."); }
	}

	public override bool VisibleWatchMarker
	{
		get { return _visibleWatchMarker; }
		set { _visibleWatchMarker = value; }
	}

	public virtual bool AsyncMode
	{
		get { return _asyncMode; }
		set { _asyncMode = value; }
	}

	public CardDataImageResolution CharacterImageResolution
	{
		get { return _characterImageResolution; }
		protected set { _characterImageResolution = value; }
	}

	public CardDataImageResolution BackgroundImageResolution
	{
		get { return _backgroundImageResolution; }
		protected set { _backgroundImageResolution = value; }
	}

	public CardDataImageResolution ActionImageResolution
	{
		get { return _actionImageResolution; }
		protected set { _actionImageResolution = value; }
	}

	/// <summary>
	/// Cancels a pending async load so it does not keep writing sprites into a destroyed view.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (asyncUpdateSpritesChore == null)
			return;

		asyncUpdateSpritesChore.Cancel();
		asyncUpdateSpritesChore = null;
	}

	private IEnumerator AsyncUpdateSpritesChore()
	{
		isAsyncUpdating = true;

		// A non-empty tempImage replaces the card name for every asset lookup below.
		var cardName = (!Data.tempImage.IsNullOrEmpty() ? Data.tempImage : Data.name);

		if (Data.cardType != CardType.EventCard)
		{
			if (ActionImage != null)
			{
				ActionImage.gameObject.SetActive(false);
			}

			BackgroundImage.gameObject.SetActive(true);
			CharacterImage.gameObject.SetActive(true);

			// high -> original -> low (without character_mask)
			var characterImageLoader =
				WaitFor.Return<CardDataImageResolution>(TryLoadHQCardAsset(cardName, "character", CharacterImage));
			yield return characterImageLoader;
			CharacterImageResolution = characterImageLoader.Value;
			var backgroundImageLoader =
				WaitFor.Return<CardDataImageResolution>(TryLoadHQCardAsset(cardName, "bg", BackgroundImage));
			yield return backgroundImageLoader;
			BackgroundImageResolution = backgroundImageLoader.Value;

			// The per-card character_mask is tried first; if it is missing, the shared mask from
			// Images/Card is used instead.
			var mask = CharacterResize as MaskedImage;
			if (mask != null)
			{
				// high -> low (use character_mask)
				var loader = WaitFor.Return<Texture2D>(
					AssetBundleManager.LoadCardAssetAsync<Texture2D>(cardName, "character_mask", false));
				yield return loader;

				Texture2D tex = loader;
				if (tex == null)
				{
					tex = BundleResources.Load<Texture2D>("Images/Card/character_mask");
				}

				mask.AdditiveMaskTexture = tex;
			}
		}
		else
		{
			// Event cards either show ActionImage or reuse CharacterImage; in the second case the
			// character's resolution is copied to ActionImageResolution too.
			if (ActionImage != null)
			{
				ActionImage.gameObject.SetActive(true);
				CharacterImage.gameObject.SetActive(false);
				var actionImageLoader =
					WaitFor.Return<CardDataImageResolution>(TryLoadHQCardAsset(cardName, "character", ActionImage));
				yield return actionImageLoader;
				ActionImageResolution = actionImageLoader.Value;
			}
			else
			{
				CharacterImage.gameObject.SetActive(true);
				// high -> original -> low (without character_mask)
				var characterImageLoader =
					WaitFor.Return<CardDataImageResolution>(TryLoadHQCardAsset(cardName, "character", CharacterImage));
				yield return characterImageLoader;
				CharacterImageResolution = characterImageLoader.Value;
				ActionImageResolution = characterImageLoader.Value;
			}

			BackgroundImage.gameObject.SetActive(false);
		}


		// Applied only after the resolutions above are set, so the scale conversion uses the newly
		// loaded image.
		ViewData = CardDataRepository.FindCardViewData((!Data.tempImage.IsNullOrEmpty() ? Data.tempImage : Data.name),
			ViewType);
		SetViewData(ViewData);

		isAsyncUpdating = false;
		var message = new AsyncUpdateComplete();
		message.CardView = this;
		message.DelayedDispatch(0);
	}

	/// <summary>
	/// Reports its result through ChoreReturn. It tries the async HQ load first and returns High on
	/// success. Otherwise it tries the async default-resolution load, then a synchronous
	/// default-resolution load, then the same asset under the name "Dummy". Every non-HQ outcome
	/// reports Low, including a Dummy load that yields null.
	/// </summary>
	private IEnumerator<ChoreReturn<CardDataImageResolution>> TryLoadHQCardAsset(string cardName, string assetName,
		Image targetImage)
	{
		var resolution = CardDataImageResolution.Low;
		var loader = WaitFor.Return<Sprite>(AssetBundleManager.LoadHQCardAssetAsync<Sprite>(cardName, assetName, true));
		yield return ChoreReturn.Control(loader);

		if (loader.Value != null)
		{
			targetImage.sprite = loader.Value;
			resolution = CardDataImageResolution.High;
			yield return ChoreReturn.Return(resolution);
			yield break;
		}

		loader = WaitFor.Return<Sprite>(
			AssetBundleManager.LoadDefaultResolutionCardAssetAsync<Sprite>(cardName, assetName, true));
		yield return ChoreReturn.Control(loader);

		if (loader.Value != null)
		{
			targetImage.sprite = loader;
		}
		else
		{
			var loadedSprite = AssetBundleManager.LoadDefaultResolutionCardAsset<Sprite>(cardName, assetName);
			if (loadedSprite != null)
			{
				targetImage.sprite = loadedSprite;
			}
			else
			{
				loader = WaitFor.Return<Sprite>(AssetBundleManager.LoadCardAssetAsync<Sprite>("Dummy", assetName, true));
				yield return ChoreReturn.Control(loader);
				targetImage.sprite = loader.Value;
			}
		}

		yield return ChoreReturn.Return(resolution);
	}

	/// <summary>
	/// Initialize runs before the new data is stored, and UpdateSprites runs last because it reads
	/// Data.
	/// </summary>
	public override void Set(CardData data, int level = 1, int aIPenaltyAddStatRatioAIPenalty = 0)
	{
		Initialize();

		Data = data;
		Level = level;
		useExtended = !(Data.cardType == CardType.EventCard);

		UpdateSprites();
	}

	/// <summary>
	/// Offsets and scales are applied first, then every current effect is removed and rebuilt from
	/// viewData.Fx; a null Fx leaves the card with no effects. viewData itself is expected to be
	/// non-null.
	/// </summary>
	public virtual void SetViewData(CardViewData viewData)
	{
		CharacterOffset = viewData.CharacterOffset;
		CharacterScale = viewData.CharacterScale;
		BackgroundOffset = viewData.BackgroundOffset;
		BackgroundScale = viewData.BackgroundScale;


		ClearFx();
		if (viewData.Fx == null) return;

		foreach (var fx in viewData.Fx)
		{
			AddFx(fx.Path, fx.BlendMode, fx.Offset, fx.Scale, fx.Displacement, fx.IsAttached);
		}
	}

	/// <summary>
	/// Snapshots the current state in the shape SetViewData consumes. The effect array stays null
	/// when there are none, which SetViewData treats as no effects. The card is keyed by Data.name
	/// even when tempImage was used for loading.
	/// </summary>
	public virtual CardViewData GetViewData()
	{
		CardViewFxData[] fxDataArray = null;
		if (FxCount > 0)
		{
			fxDataArray = new CardViewFxData[FxCount];
			for (int i = 0; i < FxCount; i++)
			{
				var fx = GetFx(i);

				fxDataArray[i] = new CardViewFxData
				(
					fx.Path,
					fx.BlendMode,
					fx.Offset,
					fx.Scale,
					fx.Displacement,
					fx.IsAttached
				);
			}
		}

		var viewData = new CardViewData
		(
			Data.name,
			ViewType,
			CharacterOffset,
			CharacterScale,
			BackgroundOffset,
			BackgroundScale,
			fxDataArray
		);

		return viewData;
	}

	/// <summary>
	/// Returns -1 if FxRoot or FxPrefab is missing. Otherwise it instantiates the prefab under
	/// FxRoot with local placement and, if the copy has a CardViewFx, configures it and appends it.
	/// The return value is the list count minus one after that step.
	/// </summary>
	public virtual int AddFx(string path, BlendMode blendMode, Vector2 offset, Vector2 scale, float displacement,
		bool isAttached)
	{
		if (!FxRoot) return -1;
		if (!FxPrefab) return -1;

		fxList = fxList ?? new List<CardViewFx>();

		var fxObject = Instantiate(FxPrefab, FxRoot, false);
		var fx = fxObject.GetComponent<CardViewFx>();

		if (fx != null)
		{
			fx.Path = path;
			fx.BlendMode = blendMode;
			fx.Offset = offset;
			fx.Scale = scale;
			fx.Displacement = displacement;
			fx.IsAttached = isAttached;
			fx.UseExtended = useExtended;
			fxList.Add(fx);
		}

		return fxList.Count - 1;
	}

	public virtual CardViewFx GetFx(int index)
	{
		return fxList[index];
	}

	/// <summary>
	/// The entry leaves the list at once, so later indices shift down; removing index 1 of three
	/// makes the old index 2 become 1. In the editor, DestroyImmediate is deferred through
	/// DPCModule.Reserve; at runtime Destroy is used.
	/// </summary>
	public virtual void RemoveFx(int index)
	{
		var fx = fxList[index];
		fxList.RemoveAt(index);

		if (Application.isEditor)
			DPCModule.Reserve(0, () => DestroyImmediate(fx.gameObject));
		else
			Destroy(fx.gameObject, 0);
	}

	/// <summary>
	/// Each effect is hidden and unparented before destruction, so it vanishes and leaves FxRoot
	/// immediately even though runtime Destroy completes later. Entries that are already destroyed
	/// are skipped.
	/// </summary>
	public virtual void ClearFx()
	{
		if (fxList == null)
			return;

		foreach (var fx in fxList)
		{
			if (fx == null) continue;

			fx.gameObject.SetActive(false);
			fx.transform.SetParent(null);

			if (Application.isEditor)
				DestroyImmediate(fx.gameObject);
			else
				Destroy(fx.gameObject, 0);
		}

		fxList.Clear();
	}

	public override CardInfo GetCardInfo()
	{
		return new CardInfo(Data.name, Level);
	}

	/// <summary>
	/// Ignores the component and name and returns the supplied default.
	/// </summary>
	protected T DebugNotSupportedPropertyGet<T>(Component component, string propertyName, T value)
	{
		return value;
	}

	protected void DebugNotSupportedPropertySet<T>(Component component, string propertyName, T value,
		string alternative = null)
	{
		// When no alternative is given, builds a default message from the component type and
		// property name.
		alternative = alternative ?? $"{component.GetType()}은 {propertyName}을 지원하지 않습니다.";

		Debug.LogWarningFormat("{0}의 {1}에 {2} 값이 설정되었지만 적용되지 않았습니다. {3} ({4})",
			component.GetType(),
			propertyName,
			value,
			alternative,
			component.transform.GetFullName());
	}

	/// <summary>
	/// In async mode, a load still in progress is cancelled before a new one starts, so an older
	/// load cannot overwrite the newer data. The synchronous path picks a layout and only then
	/// applies view data.
	/// </summary>
	protected void UpdateSprites()
	{
		if (AsyncMode)
		{
			if (asyncUpdateSpritesChore != null && isAsyncUpdating)
			{
				asyncUpdateSpritesChore.Cancel();
			}

			asyncUpdateSpritesChore = Chore.Execute(AsyncUpdateSpritesChore);
			return;
		}

		if (Data.cardType == CardType.EventCard)
		{
			if (ActionImage != null)
			{
				ShowActionCardLayout();
			}
			else
			{
				ShowCharacterImageAsActionCardLayout();
			}
		}
		else
		{
			ShowNormalCardLayout();
		}


		ViewData = CardDataRepository.FindCardViewData((!Data.tempImage.IsNullOrEmpty() ? Data.tempImage : Data.name),
			ViewType);
		SetViewData(ViewData);
	}

	private void ShowNormalCardLayout()
	{
		if (ActionImage != null)
			ActionImage.SetActive(false);
		BackgroundImage.SetActive(true);
		CharacterImage.SetActive(true);

		CharacterImageResolution = TryApplyHQSprite(CharacterImage, "character");
		BackgroundImageResolution = TryApplyHQSprite(BackgroundImage, "bg");

		// Loads the mask by Data.name, not tempImage. The shared fallback is gated on useExtended,
		// which is always true here because this layout runs only for non-event cards.
		if (CharacterResize is MaskedImage)
		{
			// high -> low (use character_mask)
			var tex = AssetBundleManager.LoadCardAsset<Texture2D>(Data.name, "character_mask");
			if (tex == null && useExtended)
			{
				tex = BundleResources.Load<Texture2D>("Images/Card/character_mask");
			}

			((MaskedImage) CharacterResize).AdditiveMaskTexture = tex;
		}
	}

	private void ShowActionCardLayout()
	{
		ActionImage.SetActive(true);
		CharacterImage.SetActive(false);
		BackgroundImage.SetActive(false);
		ActionImageResolution = TryApplyHQSprite(ActionImage, "character");
	}

	private void ShowCharacterImageAsActionCardLayout()
	{
		CharacterImage.SetActive(true);
		BackgroundImage.SetActive(false);
		CharacterImageResolution = TryApplyHQSprite(CharacterImage, "character");
		ActionImageResolution = CharacterImageResolution;
	}

	/// <summary>
	/// Logs an error when a completed card still uses tempImage, but loads anyway. It returns High
	/// for an HQ sprite; otherwise it assigns the default-resolution sprite, or DefaultCardAsset if
	/// that is null, and returns Low.
	/// </summary>
	private CardDataImageResolution TryApplyHQSprite(Image targetImage, string assetName)
	{
		if (!Data.tempImage.IsNullOrEmpty())
		{
			if (Data.progress == Progress.Completed)
			{
				Debug.LogError("Using TempImage as Completed State");
			}
		}

		var cardName = !Data.tempImage.IsNullOrEmpty() ? Data.tempImage : Data.name;
		var sprite = AssetBundleManager.LoadHQCardAsset<Sprite>(cardName, assetName);
		if (sprite != null)
		{
			targetImage.sprite = sprite;
			return CardDataImageResolution.High;
		}

		targetImage.sprite = AssetBundleManager.LoadDefaultResolutionCardAsset<Sprite>(cardName, assetName) ??
		                     AssetBundleManager.DefaultCardAsset<Sprite>(cardName, assetName);

		return CardDataImageResolution.Low;
	}

	/// <summary>
	/// Looks up a child component by path and logs an error if it is absent, leaving comp null.
	/// </summary>
	protected void SceneObject<T>(string path, out T comp) where T : Component
	{
		comp = gameObject.FindChild<T>(path);
		if (comp == null)
		{
			Debug.LogErrorFormat("Child not found. {0}<{1}>", path, typeof(T));
		}
	}

	/// <summary>
	/// Keeps a value that is already assigned and loads from bundle resources only when comp is
	/// null.
	/// </summary>
	protected void Asset<T>(string path, ref T comp) where T : Component
	{
		if (comp != null) return;

		comp = BundleResources.Load<T>(path);
		if (comp == null)
		{
			Debug.LogErrorFormat("Asset not found. {0}<{1}>", path, typeof(T));
		}
	}

	/// <summary>
	/// Fills child icons in order and skips null or empty ids, then hides the remaining children.
	/// With ids ("a","","b") and four children, children 0 and 1 show a and b, and children 2 and 3
	/// are hidden. The group needs at least as many children as there are non-empty ids.
	/// </summary>
	protected void SetSynergyIcons(Transform groupTransform, params string[] synergyList)
	{
		var activeIndex = 0;
		foreach (var synergyId in synergyList)
		{
			if (synergyId.IsNullOrEmpty()) continue;

			var synergyIcon = SynergyIconDataRepository.GetSprite(synergyId, ZenviRen.Data.SynergyIconDataRepository.Type.DetailCard);

			var iconObject = groupTransform.GetChild(activeIndex);
			iconObject.SetActive(true);
			var iconSprite = iconObject.GetComponent<Image>();
			iconSprite.sprite = synergyIcon;
			activeIndex++;
		}

		while (activeIndex < groupTransform.childCount)
		{
			var iconDummyObject = groupTransform.GetChild(activeIndex);
			iconDummyObject.SetActive(false);
			activeIndex++;
		}
	}

	/// <summary>
	/// Activates the first rarity children and hides the rest; rarity 3 with five children shows 0
	/// to 2, and rarity 0 or less hides all.
	/// </summary>
	protected void SetRarityGroupIcons(Transform gruopTrasnform, int rarity)
	{
		var rarityIconCount = gruopTrasnform.childCount;
		for (var i = 0; i < rarityIconCount; i++)
		{
			gruopTrasnform.GetChild(i).SetActive(i < rarity);
		}
	}

	/// <summary>
	/// Passes the key and arguments to TextTranslatorEx, which attaches the translation to the
	/// text.
	/// </summary>
	protected void SetTranslate(Text uiText, string localizeKey, params string[] args)
	{
		TextTranslatorEx.SetTextTranslator(uiText, localizeKey, args);
	}
}
