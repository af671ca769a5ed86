/*
 * Drives the detailed face of a card in a UI canvas. It fills in the name, description, attack,
 * life, level, cost and rarity from card data, switches to the back side when the card turns away
 * from the camera, and runs glow and lightning effects. OnInitialize binds the child objects and
 * keeps the action image's starting remap scale, and Awake caches the rect and the canvas camera.
 * Set relies on both and keeps the first background material it sees, so it can remove it and
 * OnDespawn can restore it before reuse.
 */
using ZenviRen;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using EvtaRel.Data;
using EvtaRel.Duel;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CardViewDetailLayout : CardViewLayout
{
	/// <summary>
	/// Message class holding a card view and its data; nothing in this file creates or sends it.
	/// </summary>
	public class Clicked : MessageBase
	{
		public CardView CardView;
		public CardData CardData;
	}

	[SceneObject("./NameText")]
	private Text characterNameText;

	[SceneObject("./DescriptionText")]
	private Text descriptionText;

	[SceneObject("./PowerText")]
	private Text powerText;

	[SceneObject("./LifeText")]
	private Text lifeText;

	[SceneObject("./LevelText")]
	private Text levelText;

	[SceneObject("./CostText")]
	private Text costText;

	[SceneObject("./InfoGroup")]
	private StatusSelector selector;

	[SceneObject("./Groups")]
	private Transform groups;

	/// <summary>
	/// Binds to the same ./Groups object as groups, used here as a selector that Set switches
	/// between rarity states.
	/// </summary>
	[SceneObject("./Groups")]
	private StatusSelector raritySelector;

	private Camera worldCamera;

	private RectTransform rectTransform;

	/// <summary>
	/// Scratch buffer for GetWorldCorners, reused every frame; Unity fills it bottom-left,
	/// top-left, top-right, bottom-right.
	/// </summary>
	private Vector3[] corners = new Vector3[4];

	private Tweener glowTween;

	/// <summary>
	/// First background material seen by Set, kept so it can be removed for some cards and put back
	/// later.
	/// </summary>
	private Material lastBgMaterial;

	private RemapImage actionCardRemapImage;

	/// <summary>
	/// Set divides this stored original rather than the current scale, so repeated calls don't
	/// compound the division.
	/// </summary>
	private Vector2 preservedActionCardRemapScale;

	public bool IsRelativeCardPopup;

	public override CardViewType ViewType => CardViewType.Detail;

	public override bool IsBackSide
	{
		get
		{
			return base.IsBackSide;
		}
		set
		{
			base.IsBackSide = value;
			// Hides the front-face groups while the back is shown and shows them again on the
			// front.
			global::Melvezo.ComponentExtMethod.SetActive(groups, !value);
		}
	}

	protected override void OnInitialize()
	{
		SceneObject("Character", out CharacterImage);
		SceneObject("Character", out CharacterResize);
		SceneObject("BG", out BackgroundImage);
		SceneObject("BG", out BackgroundResize);
		SceneObject("Action", out ActionImage);
		SceneObject("FxRoot", out FxRoot);
		SceneObject("BackSide", out BackSide);
		SceneObject("Shadow", out ShadowImage);
		SceneObject("Glow", out GlowImage);
		Asset("Prefabs/UI/Card/CARD_Detail_FX", ref FxPrefab);
		// Must follow the Action binding above, since it reads ActionImage.
		PreserveActionImageRemapScale();
	}

	private void PreserveActionImageRemapScale()
	{
		if (!(ActionImage == null))
		{
			actionCardRemapImage = ActionImage.GetComponent<RemapImage>();
			if (actionCardRemapImage != null)
			{
				preservedActionCardRemapScale = actionCardRemapImage.Scale;
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		rectTransform = (RectTransform)base.transform;
		// Without a parent canvas, or a canvas with no world camera, worldCamera stays null and
		// Update skips the facing check.
		Canvas parentCanvas = base.transform.GetComponentInParent<Canvas>();
		if (parentCanvas != null)
		{
			worldCamera = parentCanvas.worldCamera;
		}
		GameSystem.RegisterObject(this);
	}

	protected override void OnDestroy()
	{
		if (GameSystem.IsInitialized)
		{
			GameSystem.UnregisterObject(this);
		}
	}

	[UnityHandler]
	private void Update()
	{
		if (!worldCamera)
		{
			return;
		}
		rectTransform.GetWorldCorners(corners);
		// The normal is the cross of the left edge and the diagonal. For an unrotated card under a
		// camera looking along +z, up (0,h,0) × diagonal (w,h,0) gives (0,0,-hw), and the dot with
		// forward is -hw, so the front shows. Turned 180° about y, the normal flips and the back
		// shows.
		Vector3 rhs = corners[1] - corners[0];
		Vector3 lhs = corners[2] - corners[0];
		Vector3 faceNormal = Vector3.Cross(rhs, lhs);
		if (Vector3.Dot(worldCamera.transform.forward, faceNormal) > 0f)
		{
			// Writes only on a change, because each write also toggles the groups.
			if (!IsBackSide)
			{
				IsBackSide = true;
			}
		}
		else if (IsBackSide)
		{
			IsBackSide = false;
		}
	}

	[Handler("HitBox", Local = true)]
	private void Handler(MVUIMessage.AssistClick msg)
	{
		// Opens the character info modal for this card by name, passing IsRelativeCardPopup
		// through.
		global::ZenviRen.UI.Modal.ModalModule.OpenAboutCharacter openAboutCharacter = new global::ZenviRen.UI.Modal.ModalModule.OpenAboutCharacter();
		openAboutCharacter.CardName = Data.name;
		openAboutCharacter.IsRelativeCardPopup = IsRelativeCardPopup;
		openAboutCharacter.Dispatch();
		SoundModule.PlayUISound(UISound.Click);
	}

	public override void Set(CardData data, int level = 1, int aIPenaltyAddStatRatio = 0)
	{
		base.Set(data, level);
		if (actionCardRemapImage != null)
		{
			// Example: a stored scale of 2 with a resolution scale of 2 gives 1.
			actionCardRemapImage.Scale = preservedActionCardRemapScale / ActionImageResolution.ResolutionScale();
		}
		SetTranslate(characterNameText, data.currentAliasKey);
		descriptionText.enabled = false;
		if (DB.LocalizationDataRepository.Contains(data.textKey))
		{
			// Trigger values for this level fill the placeholders of the localized description.
			List<string> triggerValueByLevel = global::ZenviRen.Data.TriggerDataRepository.GetTriggerValueByLevel(Data, level);
			SetTranslate(descriptionText, data.textKey, triggerValueByLevel.ToArray());
			// Cards whose trigger isn't implemented get a marker appended to their description.
			if (!global::ZenviRen.Data.DB.TriggerDataRepository.IsImplemented(data.name))
			{
				descriptionText.text += " (미구현)";
			}
			selector.Set("On");
		}
		else
		{
			FontManager.CheckDefaultFont(descriptionText).text = string.Empty;
			SetTranslate(descriptionText, string.Empty, null);
			selector.Set("Off");
		}
		descriptionText.enabled = true;
		bool isCharacterCard = data.cardType.IsCharacterCard();
		global::Melvezo.ComponentExtMethod.SetActive(powerText, isCharacterCard);
		Text powerLabel = FontManager.CheckDefaultFont(powerText);
		string powerValue;
		if (isCharacterCard)
		{
			// Attack and life scale with level and rarity through the enhance table; non-character
			// cards get hidden, empty labels.
			int i = DuelCalculator.GetCharacterAttackByLevel(data.atk, DB.CardLevelEnhanceDataRepository.EnhanceTable, level, data.rarity, aIPenaltyAddStatRatio);
			powerValue = i.ToString();
		}
		else
		{
			powerValue = string.Empty;
		}
		powerLabel.text = powerValue;
		global::Melvezo.ComponentExtMethod.SetActive(lifeText, isCharacterCard);
		Text lifeLabel = FontManager.CheckDefaultFont(lifeText);
		string lifeValue;
		if (isCharacterCard)
		{
			int i = DuelCalculator.GetCharacterHpByLevel(data.hp, DB.CardLevelEnhanceDataRepository.EnhanceTable, level, data.rarity, aIPenaltyAddStatRatio);
			lifeValue = i.ToString();
		}
		else
		{
			lifeValue = string.Empty;
		}
		lifeLabel.text = lifeValue;
		FontManager.CheckDefaultFont(levelText).text = level.ToString();
		FontManager.CheckDefaultFont(levelText).text = level.ToString();
		// The cost label shows only for a positive cost, though its text is always written.
		global::Melvezo.ComponentExtMethod.SetActive(costText, data.cost > 0);
		FontManager.CheckDefaultFont(costText).text = data.cost.ToString();
		FontManager.CheckDefaultFont(levelText).text = level.ToString();
		// Example: a rarity whose enum value is 3 selects state Rarity3.
		raritySelector.Set("Rarity" + (int)data.rarity);
		// Every card type other than EventCard uses the character card layout.
		selector.Set((data.cardType != CardType.EventCard) ? "CharacterCard" : "ActionCard");
		global::Melvezo.ComponentExtMethod.SetActive(groups, value: true);
		// Forces the front face; Update flips it on the next frame if the card faces away.
		IsBackSide = false;
		if (GameSystem.IsConfigOn("SetDetailCardEffect"))
		{
			SetEffect();
		}
		// Captured once, before this method may set the material to null; later calls reuse it.
		if (lastBgMaterial == null)
		{
			lastBgMaterial = BackgroundImage.material;
		}
		bool isReflectionOn = GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.CardViewDetailReflection).GetValueBool();
		// Cost-zero cards, or reflection switched off, get the default material with the
		// reflection component disabled.
		if (data.cost != 0 && isReflectionOn)
		{
			BackgroundImage.material = lastBgMaterial;
			BackgroundImage.GetComponent<UICardBGSpecularReflectionSupports>().enabled = true;
		}
		else
		{
			BackgroundImage.material = null;
			BackgroundImage.GetComponent<UICardBGSpecularReflectionSupports>().enabled = false;
		}
	}

	[UnityHandler]
	private void OnDespawn()
	{
		// Restores the captured material and reflection so the next use starts from them.
		if (lastBgMaterial != null)
		{
			BackgroundImage.material = lastBgMaterial;
			BackgroundImage.GetComponent<UICardBGSpecularReflectionSupports>().enabled = true;
		}
		// Detaching each child first lowers childCount at once, so the loop advances even if
		// destruction takes effect later.
		while (FxRoot.childCount > 0)
		{
			Transform child = FxRoot.GetChild(0);
			child.parent = null;
			child.gameObject.DestroySelf();
		}
	}

	public override void SetFade(float glowDuration, Ease glowEase, float syncTime = 0f)
	{
		if (glowTween == null)
		{
			// Created once and reused: fades the glow to zero alpha and back, looping forever.
			glowTween = GlowImage.DOFade(0f, glowDuration).SetEase(glowEase).SetLoops(-1, LoopType.Yoyo);
		}
		// Jumps to syncTime and plays, so cards given the same time glow in step.
		TweenExtensions.Goto(glowTween, syncTime, andPlay: true);
	}

	/// <summary>
	/// Overrides the shown life and attack; a null argument leaves that label as it is.
	/// </summary>
	public void ChangeParameters(int? hp, int? attack)
	{
		if (hp.HasValue)
		{
			FontManager.CheckDefaultFont(lifeText).text = hp.Value.ToString();
		}
		if (attack.HasValue)
		{
			FontManager.CheckDefaultFont(powerText).text = attack.Value.ToString();
		}
	}

	public void SetEffect()
	{
		// Placed first among siblings so the glow draws behind the card.
		DirectorTool.PlayLoop("Prefabs/FX/Fx_UI_DetailCard_Glow", base.transform, delegate(GameObject obj)
		{
			obj.transform.SetAsFirstSibling();
		});
		var backHelper = DirectorTool.PlayLoop("Prefabs/FX/Fx_UI_DetailCard_Lightning_Back", groups.transform, delegate(GameObject obj)
		{
			// Back lightning goes right after BackGroup and front lightning right after
			// CharacterGroup, so each draws just above that group.
			int siblingIndex = groups.FindChildByName("BackGroup").GetSiblingIndex();
			obj.transform.SetSiblingIndex(siblingIndex + 1);
		});
		// When a pass ends, the effect resets and replays after a delay of 5f, repeating
		// indefinitely.
		backHelper.SetOnComplete(delegate
		{
			backHelper.Reset();
			5f.DelayedCallFix(backHelper.Play);
		});
		var frontHelper = DirectorTool.PlayLoop("Prefabs/FX/Fx_UI_DetailCard_Lightning_Front", groups.transform, delegate(GameObject obj)
		{
			int siblingIndex = groups.FindChildByName("CharacterGroup").GetSiblingIndex();
			obj.transform.SetSiblingIndex(siblingIndex + 1);
		});
		frontHelper.SetOnComplete(delegate
		{
			frontHelper.Reset();
			5f.DelayedCallFix(frontHelper.Play);
		});
	}

	/// <summary>
	/// Inspector button to trigger the effects by hand.
	/// </summary>
	[Button("Set Effect", ButtonSizes.Medium)]
	private void SetEffectDebug()
	{
		SetEffect();
	}
}
