/*
 * Drives a full-screen presentation for obtaining a leader card. Setup fills the name, title and
 * description from the databases, places the portrait and warms effect pools, and
 * StartPresentation then plays the timeline and schedules per-leader effects. The timeline calls
 * back through named actions: "Clickable" enables the tap button and "InfoAppear" fades in the
 * info panel and starts a 20-second auto end. A tap, the countdown or OnDestroy all go through
 * SafeEnd, which dispatches a completed or interrupted event and kills the pending tweens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using EvtaRel.Data;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine.UI;
using ZenviRen.CommonTools;
using ZenviRen.AssetBundle;
using ZenviRen.Localization;
using ResolutionModule = ZenviRen.ResolutionModule;

public class LeaderGetEndPresentation : MonoBehaviour
{
	public bool IsPlaying { get; private set; }

	void Awake()
	{
		Init();
	}

	void OnDestroy()
	{
		SafeEnd(false);
	}

	/// <summary>
	/// Must be called before StartPresentation; isSetup stays true until then so an early destroy
	/// counts as an interruption.
	/// </summary>
	public void Setup(string leaderName)
	{
		isSetup = true;
		// Reset first puts the anchor back to its stored Y, so the ratio offset below starts from
		// the base value each time and never stacks over repeated setups.
		Reset();

		targetLeaderName = leaderName;
		AdjustScreenRatio();

		var leaderImage = AssetBundleManager.TryLoadHqCardImageAsset(targetLeaderName);
		var leaderImageComp = (Image)gameObject.FindChildByName(typeof(Image), "LeaderImage");
		leaderImageComp.sprite = leaderImage;

		var glowImageComp = (Image)gameObject.FindChildByName(typeof(Image), "LeaderImageGlow");
		glowImageComp.sprite = leaderImage;

		var name = (Text)gameObject.FindChildByName(typeof(Text), "NameText");
		var desc = (Text)gameObject.FindChildByName(typeof(Text), "DescriptionText");

		// 칭호다
		var title = (Text)gameObject.FindChildByName(typeof(Text), "LeaderTitleText");
		//키값 얻는다
		var titleKey = title.transform.GetComponent<TextTranslator>().Key;

		var leaderData = DB.LeaderDataRepository.Find(targetLeaderName);
		var card = DB.CardDataRepository.GetCardData(targetLeaderName);

		touchToProceedText = (Text)gameObject.FindChildByName(typeof(Text), "TouchToProceedText");
		touchToProceedText.gameObject.SetActive(false);

		name.SetTextTranslator(card.currentAliasKey);

		// Title and description stay disabled while their text is replaced.
		title.enabled = false;
		desc.enabled = false;

		if (DB.LocalizationDataRepository.Contains(leaderData.DescKey))
		{
			var trigger = DB.LeaderDataRepository.GetLeaderTriggerValue(targetLeaderName);
			desc.SetTextTranslator(leaderData.DescKey, trigger.ToArray());
			// When the trigger is not implemented, a marker is appended after the translated
			// description.
			if (!DB.TriggerDataRepository.IsImplemented(leaderName))
				desc.text += " (미구현)";
		}
		else
		{
			FontManager.CheckDefaultFont(desc).text = string.Empty;
			desc.SetTextTranslator(string.Empty);
		}

		title.SetTextTranslator(titleKey);
		title.enabled = true;
		desc.enabled = true;

		PrepareEffects();
	}

	public void StartPresentation()
	{
		isSetup = false;
		IsPlaying = true;
		gameObject.SetActive(true);

		directorHelper.Play();

		AddEffects();
	}

	public void SetCamera(bool isOn)
	{
		cam.gameObject.SetActive(isOn);
		gameObject.SetActive(isOn);
	}

	#region Private Methods

	/// <summary>
	/// Runs from Awake, so the children cached here exist before any Setup call.
	/// </summary>
	void Init()
	{
		cam = gameObject.GetComponentInChildren<Camera>();

		directorHelper = GetComponentInChildren<PlayableDirectorHelper>().GetOrAddComponent<PlayableDirectorHelper>();

		inputGo = (Button)gameObject.FindChild(typeof(Button), "Input");

		infoRoot = gameObject.FindChild("InfoGroup");
		infoOverlay = gameObject.FindChild("BgMultiply");
		leaderImageGo = gameObject.FindChild("LeaderImage");
		leaderAnchorGo = gameObject.FindChild("LeaderAnchor");
		leaderRearEffectLayer = gameObject.FindChild("RearEffectLayer");
		// The timeline fires these named actions, so the tap button only becomes active once the
		// timeline reaches "Clickable".
		directorHelper.ActionPool.Add("Clickable", x =>
			{
				inputGo.SetActive(true);
			});
		directorHelper.ActionPool.Add("InfoAppear", InfoAppear);

		inputGo.onClick.AddListener(EndPresentation);

		var rt = leaderAnchorGo.GetComponent<RectTransform>();
		// Records the layout's base Y, which Reset restores.
		anchorDefaultY = rt.anchoredPosition.y;

		gameObject.SetActive(false);
	}

	void Reset()
	{
		var rt = leaderAnchorGo.GetComponent<RectTransform>();
		rt.anchoredPosition = rt.anchoredPosition.OverrideY(anchorDefaultY);

		// Effects spawned by AddEffects in an earlier run are destroyed here.
		foreach (var go in tempEffects)
			Destroy(go);

		tempEffects.Clear();

		inputGo.SetActive(false);

		directorHelper.Reset();
	}

	void EndPresentation()
	{
		gameObject.SetActive(false);
		SafeEnd(true);
	}

	void SafeEnd(bool success)
	{
		// Between Setup and StartPresentation, a non-successful end only dispatches the
		// interrupted event and returns at once.
		if (isSetup == true && success == false)
		{
			new LeaderGetPresentationHelper.PresentationInterrupted().Dispatch();
			return;
		}

		// Clearing IsPlaying means one play dispatches at most one event; an OnDestroy after
		// EndPresentation finds it false and sends nothing.
		if (IsPlaying == true)
		{
			IsPlaying = false;
			if (success == true)
			{
				new LeaderGetPresentationHelper.PresentationCompleted().Dispatch();
			}
			else
			{
				new LeaderGetPresentationHelper.PresentationInterrupted().Dispatch();
			}
		}

		if (endCountDown != null)
		{
			if (endCountDown.IsPlaying())
				endCountDown.Kill();
			endCountDown = null;
		}

		if (proceedTextTween != null)
		{
			if (proceedTextTween.IsPlaying())
				proceedTextTween.Kill();
			proceedTextTween = null;
		}
	}

	void InfoAppear(float duration)
	{
		if (infoRoot == null)
			return;

		infoRoot.SetActive(true);

		var cg = infoRoot.GetComponent<CanvasGroup>();
		cg.alpha = 0f;
		cg.DOFade(1f, duration);

		infoOverlay.SetActive(true);
		var overlayCg = infoOverlay.GetComponent<CanvasGroup>();
		overlayCg.alpha = 0f;
		overlayCg.DOFade(1f, duration);

		// If the player never taps, the presentation ends by itself 20 seconds after the info
		// appears.
		endCountDown = DOVirtualEx.DelayedCallFix(20f, () =>
			{
				EndPresentation();
			});

		PlayProceedText();
	}

	void AdjustScreenRatio()
	{
		// Despite its name this is height over width. A 2340x1080 screen gives about 2.167, above
		// 1.8, so the anchor moves up by 570 * (2.167 - 1.78), about 220. A 16:9 screen (about
		// 1.778) gets no offset.
		var resolutionWidth = (float)ResolutionModule.DeviceHeight / (float)ResolutionModule.DeviceWidth;
		if (resolutionWidth > 1.8f)
		{
			var addOffset = 570f * (resolutionWidth - 1.78f);
			var rt = leaderAnchorGo.GetComponent<RectTransform>();
			anchorDefaultY = rt.anchoredPosition.y;
			rt.anchoredPosition = rt.anchoredPosition.OverrideY(anchorDefaultY + addOffset);
		}
	}

	void PrepareEffects()
	{
		CardPresentationData cardPresentationData = DB.CardDataRepository.GetCardPresentationData(targetLeaderName);
		if (cardPresentationData == null)
			return;

		LeaderPresentationData leaderPresentationData = cardPresentationData.LeaderPresentationData;
		if (leaderPresentationData == null)
			return;

		// Preloads one pooled instance for each of the keywords LeaderGetEffect0 to
		// LeaderGetEffect2 that the leader defines.
		for (int i = 0; i < 3; i++)
		{
			string keyword = "LeaderGetEffect" + i;
			if (leaderPresentationData.EffectPrefab.ContainsKey(keyword))
			{
				var triggerPrefab = leaderPresentationData.EffectPrefab[keyword];
				EffectPrefabPool.PreparePool(triggerPrefab.Prefab, 1);
			}
		}
	}

	void AddEffects()
	{
		CardPresentationData cardPresentationData = DB.CardDataRepository.GetCardPresentationData(targetLeaderName);
		if (cardPresentationData == null)
			return;

		LeaderPresentationData effectData = cardPresentationData.LeaderPresentationData;
		if (effectData == null)
			return;

		// The portrait scale comes from the leader's data and defaults to 1.
		float timing = effectData.TryGetEffectTiming("BattleLineLeaderScale", 1f);
		var rt = leaderImageGo.GetComponent<RectTransform>();
		rt.localScale = Vector3.one * timing;

		for (int i = 0; i < 3; i++)
		{
			string keyword = "LeaderGetEffect" + i;
			// A keyword with no timing fires after 0 seconds. Because keyword is declared inside
			// the loop, each delayed call keeps its own value.
			float t = effectData.TryGetEffectTiming(keyword, 0f);
			DOVirtualEx.DelayedCallFix(t, () =>
			{
				if (effectData.EffectPrefab.ContainsKey(keyword))
				{
					var triggerPrefab = effectData.EffectPrefab[keyword];
					// The leader image is the parent for any location the switch does not match.
					Transform parent = leaderImageGo.transform;
					switch (triggerPrefab.EffectLocation)
					{
					case EffectPosition.BattlelineLeaderImage:
						parent = leaderImageGo.transform;
						break;
					case EffectPosition.BattlelineLeaderAnchor:
						parent = leaderAnchorGo.transform;
						break;
					case EffectPosition.BattlelineLeaderRearEffect:
						parent = leaderRearEffectLayer.transform;
						break;
					}
					switch (triggerPrefab.EffectType)
					{
						case EffectType.ParticleSystem:
						{
							GameObject go = EffectTool.PlayOnce(triggerPrefab.Prefab, parent);
							// Kept so the next Reset can destroy it.
							tempEffects.Add(go);
							break;
						}
						case EffectType.Timeline:
						{
							GameObject go = DirectorTool.PlayOnce(triggerPrefab.Prefab, parent).gameObject;
							tempEffects.Add(go);
							break;
						}
					}
				}
			});
		}
	}

	void PlayProceedText()
	{
		touchToProceedText.gameObject.SetActive(true);

		// Fades to full alpha over 0.8 s and loops back and forth with no end (-1) until SafeEnd
		// kills it.
		proceedTextTween = touchToProceedText.DOFade(1, 0.8f).SetLoops(-1, LoopType.Yoyo);
	}

	#endregion

	#region Private variables

	private Camera cam;

	private PlayableDirectorHelper directorHelper;

	private string targetLeaderName;

	private Button inputGo;

	private GameObject infoRoot;

	private GameObject leaderImageGo;

	private GameObject leaderAnchorGo;

	private GameObject infoOverlay;

	private GameObject leaderRearEffectLayer;

	private float anchorDefaultY;

	/// <summary>
	/// True only from Setup until StartPresentation.
	/// </summary>
	private bool isSetup = false;

	private Text touchToProceedText;
	private Tweener proceedTextTween;

	List<GameObject> tempEffects = new List<GameObject>();
	private Tween endCountDown;
	#endregion

}
