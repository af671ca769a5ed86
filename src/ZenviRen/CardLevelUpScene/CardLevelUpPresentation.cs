/*
 * Plays a card level-up presentation. Setup stores the card and precomputes its before and after
 * attack and health. StartPresentation then swaps to the presentation camera, renders the card at
 * its old level into a dummy image while laying out the live card at its new level, and starts a
 * director timeline. Timeline events reach the handler methods, which show the live card, count
 * the stats up, show the difference numbers and exp trail, and finally pause for a tap. The tap
 * restores the game camera and dispatches a completion message. isSetup and IsPlaying together
 * decide whether SafeEnd reports completion, interruption or nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using ZenviRen;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using MVTCG.Network;
using EvtaRel.Data;
using ZenviRen.Data;
using ZenviRen.Localization;
using EvtaRel.Duel;
using ZenviRen.Protocol;
using CardRarity = EvtaRel.Data.CardRarity;
using CardType = EvtaRel.Data.CardType;

namespace ZenviRen.CardLevelUpScene
{
	using static ZenviRen.Data.DB;
	public partial class CardLevelUpPresentation : MonoBehaviour
	{
		/// <summary>
		/// True from StartPresentation until SafeEnd clears it; SafeEnd only dispatches a completed
		/// or interrupted message while this is set.
		/// </summary>
		public bool IsPlaying
		{
			get;
			private set;
		} // IsPlaying

		private void Awake ()
		{
			// Paired with the unregister in OnDestroy.
			GameSystem.RegisterObject (this);

			Init ();
		} // Awake ()

		private void OnDestroy ()
		{
			GameSystem.UnregisterObject (this);

			// Destroying after Setup but before StartPresentation, or while still playing,
			// dispatches an interruption; after a normal tap-to-end both flags are already false,
			// so nothing is dispatched.
			SafeEnd (false);
		} // OnDestroy ()

		public void StartPresentation ()
		{
			// Reset reactivates the object that Init and EndPresentation hide and clears the
			// previous run's card-top numbers and exp indicator.
			Reset ();

			SwitchCameras (true);

			// The handle is kept so the Common branch can wait for the snapshot to be rendered and
			// the card to be laid out at its new level.
			Chore choreCardRender = Chore.Execute<int, int> (CardRenderChore, beforeCardLevel, afterCardLevel);

			directorHelper.Play ();

			// The Uncommon section starts at once, without waiting for the render chore.
			if (cardData.rarity == CardRarity.Uncommon)
			{
				directorHelper.PlaySection ("Uncommon");
			} // if (cardData.rarity == CardRarity.Uncommon)

			else if (cardData.rarity == CardRarity.Common)
			{
				// Common cards wait for the chore to finish, then stop the playlist, show the live
				// card at the default 1.5 scale and the exp indicator, and only then play their
				// section; other rarities play no section here.
				choreCardRender.OnFinished += delegate (Chore c)
				{
					SoundModule.StopPlaylist ();

					ActivateActualCard ();
					ActivateExpIndicator ();

					directorHelper.PlaySection ("Common");
				};		
			} // else if (cardData.rarity == CardRarity.Common)

			// Cleared once playing so SafeEnd's early interrupted branch only covers a Setup that
			// was never started; from here on IsPlaying decides the outcome.
			isSetup = false;

			IsPlaying = true;
		} // StartPresentation ()

		/// <summary>
		/// Must run before StartPresentation, which reads cardData and the levels. Both stat pairs
		/// use the same enhance table and rarity; their differences become the card-top numbers,
		/// e.g. attack 120 before and 150 after shows 30 in the left group.
		/// </summary>
		public void Setup (string cardName, int beforeCardLevel, int afterCardLevel, int beforeUserLevel, int beforeUserValue, int rewardExp)
		{
			cardData = CardDataRepository.GetCardData (cardName);

			this.beforeCardLevel = beforeCardLevel;
			this.afterCardLevel = afterCardLevel;

			beforeHealth = DuelCalculator.GetCharacterHpByLevel (cardData.hp, CardLevelEnhanceDataRepository.EnhanceTable, beforeCardLevel, cardData.rarity);
			afterHealth = DuelCalculator.GetCharacterHpByLevel (cardData.hp, CardLevelEnhanceDataRepository.EnhanceTable, afterCardLevel, cardData.rarity);
			beforeAttack = DuelCalculator.GetCharacterAttackByLevel (cardData.atk, CardLevelEnhanceDataRepository.EnhanceTable, beforeCardLevel, cardData.rarity);
			afterAttack = DuelCalculator.GetCharacterAttackByLevel (cardData.atk, CardLevelEnhanceDataRepository.EnhanceTable, afterCardLevel, cardData.rarity);

			this.beforeUserLevel = beforeUserLevel;
			this.beforeUserValue = beforeUserValue;
			this.rewardExp = rewardExp;

			isSetup = true;
		} // Setup ()

		private void Init ()
		{
			// Cached so SwitchCameras can reactivate the game camera after the presentation.
			gameCamera = Camera.main;

			// The material is compared by name so the dummy image is only reassigned when it is
			// not already using the level-up material.
			if (!dummy.GetComponent<RawImage> ().material.name.Equals ("CardLevelUp_creat_World"))
			{
				dummy.GetComponent<RawImage> ().material = BundleResources.Load<Material> ("Materials/CardLevelUp_creat_World");
			}

			GameObject cardDetail = BundleResources.Load<GameObject> ("Prefabs/UI/Card/CARD_Detail");
			GameObject upgradeTopPrefab = BundleResources.Load<GameObject> ("Prefabs/UI/UpgradeTop");
			GameObject expIndicatorObject = BundleResources.Load<GameObject> ("Prefabs/UI/SimpleUserExpIndicator");

			Transform rtTransform = cardCanvas.transform.Find ("RT");

			// Centred under the RT child of cardCanvas at 1.5 scale, the same default that
			// ActivateActualCard restores.
			detailCard = Instantiate<GameObject> (cardDetail, rtTransform);
			detailCard.name = "CARD_Detail";
			detailCard.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
			detailCard.transform.localScale = new Vector3 (1.5f, 1.5f, 1f);

			GameObject uiLayer = gameObject.FindChildByName ("UILayer");

			GameObject expIndicatorInstance = Instantiate<GameObject> (expIndicatorObject, uiLayer.transform);
			// Last sibling so the indicator draws above the rest of the UI layer; it stays hidden
			// until ActivateExpIndicator.
			expIndicatorInstance.transform.SetAsLastSibling ();
			expIndicatorInstance.name = "SimpleUserExpIndicator";
			expIndicatorInstance.transform.localScale = new Vector3 (0.55f, 0.55f, 1f);
			expIndicator = expIndicatorInstance.GetComponent<ExpIndicator> ();
			expIndicator.gameObject.SetActive (false);

			Canvas canvas = uiLayer.GetComponent<Canvas> ();
			canvas.sortingOrder = 250;

			// Parented to the card so the difference numbers move and scale with it.
			this.upgradeTop = Instantiate<GameObject> (upgradeTopPrefab, detailCard.transform);
			this.upgradeTop.transform.SetAsLastSibling ();
			this.upgradeTop.name = "UpgradeTop";

			this.upgradeTopIndicator = upgradeTop.GetComponent<UpgradeDifferenceIndicator> ();

			attackText = detailCard.FindChild<Text> ("Groups/InfoGroup/PowerText");
			healthText = detailCard.FindChild<Text> ("Groups/InfoGroup/LifeText");

			inputBlock = gameObject.FindChild ("Input/InputBlock").GetComponent<Button> ();
			// Tapping the input block is the only route to EndPresentation here; Reset keeps it
			// non-interactable until WaitForClick.
			inputBlock.onClick.AddListener (EndPresentation);

			proceedText = gameObject.FindChild ("Input/TouchToProceedText").GetComponent<Text> ();

			Transform curtainTextTransform = gameObject.FindChild ("CardLevelUp/BackGround/LevelUp_BG").transform;

			// The background only grows on screens wider than 1440: width 2160 gives 1.5 and
			// scales it by 1.5, while width 1080 gives 0.75 and leaves it unchanged.
			float ratio = ResolutionModule.DeviceWidth / 1440f;
			if (ratio > 1f)
			{
				curtainTextTransform.localScale = curtainTextTransform.localScale * ratio;
			} // if (ratio > 1)

			// Kept hidden until StartPresentation's Reset activates it.
			gameObject.SetActive (false);
		} // Init ()

		private void Reset ()
		{
			gameObject.SetActive (true);

			cardCanvas.SetActive (false);

			directorHelper.Reset ();

			ResetCardTopNumbers ();

			inputBlock.interactable = false;
			proceedText.gameObject.SetActive (false);
		} // Reset ()

		private void EndPresentation ()
		{
			// Hiding the object before SafeEnd means the completed message goes out with the
			// presentation already gone.
			gameObject.SetActive (false);

			SwitchCameras (false);

			SafeEnd (true);
		} // EndPresentation ()

		/// <summary>
		/// Trace: after Setup but before start with success false, it dispatches interrupted and
		/// returns early, skipping the indicator and tween cleanup. While playing, it clears
		/// IsPlaying and dispatches completed or interrupted by success. It then cleans up the exp
		/// indicator and stops the proceed blink.
		/// </summary>
		private void SafeEnd (bool success)
		{
			if (isSetup)
			{
				if (!success)
				{
					isSetup = false;

					new CardLevelUpPresentationHelper.PresentationInterrupted ().Dispatch ();

					return;
				} // if (!success)
			} // if (isSetup)

			if (IsPlaying)
			{
				IsPlaying = false;

				if (success)
				{
					new CardLevelUpPresentationHelper.PresentationCompleted ().Dispatch ();
				} // if (success)

				else
				{
					new CardLevelUpPresentationHelper.PresentationInterrupted ().Dispatch ();
				} // else
			} // if (IsPlaying)

			if (expIndicator != null)
			{
				expIndicator.CleanUp ();
			} // if (expIndicator != null)

			if (proceedBlinkTween != null && proceedBlinkTween.IsPlaying ())
			{
				proceedBlinkTween.Kill ();
			} // if (proceedBlinkTween != null && proceedBlinkTween.IsPlaying ())
		} // SafeEnd ()

		[Melvezo.Handler ("DoDummySwitch")]
		private void DoDummySwitch (OnGraphStartMessage msg)
		{
			// The timeline event's Scale entry sets the size at which the live card replaces the
			// dummy snapshot.
			float dummyScale = float.Parse (msg.Dictionary ["Scale"]);

			ActivateActualCard (dummyScale);
			ActivateExpIndicator ();
		} // DoDummySwitch ()

		[Melvezo.Handler ("DoNumberAnimation")]
		private void DoNumberAnimation (OnGraphStartMessage msg)
		{
			// Both counts use the event's duration so health and attack finish together, and each
			// ends with a 0.5 second enlarge-and-fade copy of its text.
			AnimateNumber (
				healthText,
				beforeHealth,
				afterHealth,
				msg.Duration,
				() => EnlargeText (healthText.gameObject, float.Parse (msg.Dictionary ["Scale"]), 0.5f));

			AnimateNumber (
				attackText,
				beforeAttack,
				afterAttack,
				msg.Duration,
				() => EnlargeText (attackText.gameObject, float.Parse (msg.Dictionary ["Scale"]), 0.5f));
		} // DoNumberAnimation

		[Melvezo.Handler ("DoCardTopAppear")]
		private void DoCardTopAppear (OnGraphStartMessage msg)
		{
			// Event cards show only the exp reward on the card top; the flag becomes
			// AnimateCardTop's isActionCard argument.
			bool eventCard = cardData.cardType == CardType.EventCard;

			float posX = float.Parse (msg.Dictionary["Position X"]);
			float posY = float.Parse (msg.Dictionary["Position Y"]);

			this.upgradeTop.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (posX, posY);

			AnimateCardTop (eventCard);
		} // DoCardTopAppear ()

		[Melvezo.Handler ("OnCardLevelUpComplete")]
		private void OnCardLevelUpComplete (OnGraphStartMessage msg)
		{
			WaitForClick ();
		} // OnCardLevelUpComplete ()

		private void SwitchCameras (bool usePresentationCamera)
		{
			if (cam == null || gameCamera == null)
			{
				Debug.LogError ("Camera initialization failed");
				return;
			} // if (cam == null || gameCamera == null)

			ModalModule modalModule = GameSystem.FindModule<ModalModule> ();

			// Both cameras are deactivated before the chosen one is activated, so at most one is
			// ever active; modal canvases use screen-space overlay while the presentation camera
			// is active and screen-space camera once the game camera is back.
			if (usePresentationCamera)
			{
				cam.SetActive (false);

				gameCamera.gameObject.SetActive (false);

				cam.SetActive (true);

				modalModule.ChangeCanvasMode (RenderMode.ScreenSpaceOverlay);
			} // if (usePresentationCamera)

			else
			{
				gameCamera.SetActive (false);
				cam.SetActive (false);

				gameCamera.SetActive (true);

				modalModule.ChangeCanvasMode (RenderMode.ScreenSpaceCamera);
			} // else
		} // SwitchCameras ()


		/// <summary>
		/// Lays the card out at fromLevel and waits one update for the layout to apply. It then
		/// renders the card's parent into the dummy with FxRoot and Shadow hidden, re-enables the
		/// decorations and sets the card to toLevel. The dummy therefore shows the old level while
		/// the hidden live card already holds the new one.
		/// </summary>
		private IEnumerator CardRenderChore (int fromLevel, int toLevel)
		{
			cardCanvas.SetActive (true);

			detailCard.GetComponent<CardViewLayout> ().Set (cardData, fromLevel);

			yield return WaitFor.Update ();

			GameObject borderLight = detailCard.FindChildByName ("BorderLight");
			GameObject bottomCover = detailCard.FindChildByName ("BottomCover");
			GameObject fxRoot = detailCard.FindChildByName ("FxRoot");
			GameObject shadow = detailCard.FindChildByName ("Shadow");
			fxRoot.SetActive (false);
			shadow.SetActive (false);

			GraphicRenderTexture dummyGrt = dummy.GetComponent<GraphicRenderTexture> ();
			dummyGrt.Target = detailCard.transform.parent as RectTransform;
			dummyGrt.RenderNow ();

			borderLight.SetActive (true);
			bottomCover.SetActive (true);
			fxRoot.SetActive (true);
			shadow.SetActive (true);

			detailCard.GetComponent<CardViewLayout> ().Set (cardData, toLevel);

			// The texts hold the final values now; DoNumberAnimation later counts them up from the
			// before values.
			FontManager.CheckDefaultFont (healthText).text = afterHealth.ToString ();
			FontManager.CheckDefaultFont (attackText).text = afterAttack.ToString ();

			cardCanvas.SetActive (false);
		} // CardRenderChore ()

		private void ActivateActualCard (float scale = 1.5f)
		{
			cardCanvas.SetActive (true);

			detailCard.transform.localScale = new Vector3 (scale, scale, 1);
		} // ActivateActualCard ()

		private void ActivateExpIndicator ()
		{
			ServerDataModule serverDataModule = GameSystem.FindModule<ServerDataModule> ();

			string userName = serverDataModule.UserName;

			LevelTableData levelTableData = LevelTableData.GetLevelTableData ();

			int maxExp = 0;

			// At max level the bar's ceiling is the ExtraExp constant; otherwise it is the
			// required exp of the table entry indexed by the pre-reward level.
			if (beforeUserLevel == levelTableData.MaxUserLevel)
			{
				maxExp = CommonConstants ["ExtraExp"];
			} // if (beforeUserLevel == levelTableData.MaxUserLevel)

			else
			{
				maxExp = levelTableData.levelTable [beforeUserLevel].requiredExp;
			} // else

			expIndicator.gameObject.SetActive (true);

			CanvasGroup expIndicatorCanvasGroup = expIndicator.GetComponent<CanvasGroup> ();

			expIndicator.Initialize (userName, beforeUserLevel, beforeUserValue, maxExp, levelTableData.MaxUserLevel);

			// Starts transparent and fades in over 0.8 seconds.
			expIndicatorCanvasGroup.alpha = 0;

			expIndicatorCanvasGroup.DOFade (1.0f, 0.8f);
		} // ActivateExpIndicator ()

		/// <summary>
		/// Turns off best fit, wrapping and the size adjuster while the value ticks, so the text
		/// does not resize every frame. It restores the saved settings when the tween completes and
		/// then calls onComplete.
		/// </summary>
		private void AnimateNumber (Text text, int fromNum, int toNum, float duration, System.Action onComplete = null)
		{
			bool bestFit = text.resizeTextForBestFit;
			HorizontalWrapMode overFlow = text.horizontalOverflow;
			bool adjusterCache = true;
			ContentSizeAdjuster sizeAdjuster = text.GetComponent<ContentSizeAdjuster> ();
			if(sizeAdjuster != null)
			{
				adjusterCache = sizeAdjuster.enabled;
				sizeAdjuster.enabled = false;
			} // if(sizeAdjuster != null)
			text.resizeTextForBestFit = false;
			text.horizontalOverflow = HorizontalWrapMode.Overflow;

			int currentNum = fromNum;

			int beforeNum = fromNum;

			Sequence sequenceNumber = DOTween.Sequence ();

			sequenceNumber.Append
			(
				DOTween.To 
				(
					() => currentNum,  x => currentNum = x, toNum, duration
				)
				.SetEase (Ease.Linear)

			).OnUpdate
			(
				() =>
				{
					// The adjuster runs only on frames where the digit count grows: counting 98 to
					// 105, the frame that reaches 100 goes from 2 to 3 digits and enables it, and
					// the next frame disables it again.
					if (GetNumberOfDigits (currentNum) > GetNumberOfDigits (beforeNum))
					{
						if (sizeAdjuster != null)
						{
							sizeAdjuster.enabled = true;
						}
					} // if (GetNumberOfDigits (currentNum) > GetNumberOfDigits (beforeNum))

					else
					{
						if (sizeAdjuster != null)
						{
							sizeAdjuster.enabled = false;
						}
					} // else

					FontManager.CheckDefaultFont (text).text = currentNum.ToString ();

					beforeNum = currentNum;
				}
			).OnComplete
			(
				() =>
				{
					text.resizeTextForBestFit = bestFit;
					text.horizontalOverflow = overFlow;
					if (sizeAdjuster != null)
					{
						sizeAdjuster.enabled = adjusterCache;
					} // if (sizeAdjuster != null)
					
					if (onComplete != null)
					{
						onComplete.Invoke ();
					} // if (onComplete != null)
				}
			); 

			Presentation.Holder.Add (sequenceNumber);
		} // AnimateNumber ()

		private void EnlargeText (GameObject original, float scale, float duration, System.Action onComplete = null)
		{
			// The copy is a child of the original, so it stays stacked on the number; its cloned
			// children are cleared and it is re-centred so it scales about its middle.
			GameObject enlarge = Instantiate<GameObject> (original, original.transform);

			enlarge.transform.name = "EnlargeEffect";

			enlarge.transform.ClearChildren ();

			RectTransform enlargeTransform = enlarge.GetComponent<RectTransform> ();
			enlargeTransform.pivot = new Vector2 (0.5f, 0.5f);
			enlargeTransform.anchorMin = new Vector2 (0.5f, 0.5f);
			enlargeTransform.anchorMax = new Vector2 (0.5f, 0.5f);
			enlargeTransform.anchoredPosition = Vector2.zero;
			
			Sequence sequence = DOTween.Sequence ();

			sequence.Append
			(
				enlarge.transform.DOScale (new Vector3 (scale, scale, 1f), duration)
			);

			// Inserted at time 0 so the fade runs alongside the scale-up; the copy is deactivated
			// once it has faded to 0.1 alpha.
			sequence.Insert
			(
				0,
				enlarge.GetComponent<Text> ().DOFade (0.1f, duration).OnComplete
				(
					() =>
					{
						enlarge.SetActive (false);
					} // OnComplete ()
				) // DOFade ().OnComplete ()
			); // sequence.Insert ()

			if (onComplete != null)
			{
				sequence.OnComplete
				(
					() =>
					{
						onComplete.Invoke ();
					} // OnComplete ()
				); // sequence.OnComplete ()
			} // if (onComplete != null)

			Presentation.Holder.Add (sequence);
		} // EnlargeText ()

		/// <summary>
		/// All three groups are re-enabled because the event-card path turns off the left and right
		/// groups.
		/// </summary>
		private void ResetCardTopNumbers ()
		{
			upgradeTopIndicator.ControlSingleTextGroup ("LeftText", true);
			upgradeTopIndicator.ControlSingleTextGroup ("CenterText", true);
			upgradeTopIndicator.ControlSingleTextGroup ("RightText", true);

			upgradeTopIndicator.ResetCanvasGroupAlpha ();

			upgradeTop.SetActive (false);
			expIndicator.gameObject.SetActive (false);
		} // ResetCardTopNumbers ()

		/// <summary>
		/// Non-event cards show attack, health and exp in the left, centre and right groups; event
		/// cards show exp alone in the centre. Either way the trail flies from the exp group to the
		/// indicator's TrailEndPivot and calls PlayExpBarAnimation when it ends. The level-up popup
		/// message is dispatched on the topmost layer in both cases.
		/// </summary>
		private void AnimateCardTop (bool isActionCard)
		{
			upgradeTop.SetActive (true);

			if (isActionCard == false)
			{
				Color atkColor;
				// The parse result is ignored; the colours come from the fixed hex strings.
				ColorUtility.TryParseHtmlString ("#FFCC00FF", out atkColor);

				Color hpColor;
				ColorUtility.TryParseHtmlString ("#F63410FF", out hpColor);

				upgradeTopIndicator.PlaySingleTextGroupAppear ("LeftText", afterAttack - beforeAttack, "atk", atkColor, false);
				upgradeTopIndicator.PlaySingleTextGroupAppear ("CenterText", afterHealth - beforeHealth, "hp", hpColor, false);
				upgradeTopIndicator.PlaySingleTextGroupAppear ("RightText", rewardExp, "exp", Color.white, true);

				GameObject rightTextGroup = upgradeTopIndicator.GetChild ("RightText").gameObject;

				upgradeTopIndicator.PlayTrailEffect (expIndicator.transform.parent, rightTextGroup.transform.position, expIndicator.TrailEndPivot.transform.position, PlayExpBarAnimation);
			} // if (isActionCard == false)

			else
			{
				upgradeTopIndicator.ControlSingleTextGroup ("LeftText", false);

				upgradeTopIndicator.PlaySingleTextGroupAppear ("CenterText", rewardExp, "exp", Color.white, true);

				upgradeTopIndicator.ControlSingleTextGroup ("RightText", false);

				GameObject centerTextGroup = upgradeTopIndicator.GetChild ("CenterText").gameObject;

				upgradeTopIndicator.PlayTrailEffect (expIndicator.transform.parent, centerTextGroup.transform.position, expIndicator.TrailEndPivot.transform.position, PlayExpBarAnimation);
			} // else

			LevelUpPopupMessage levelUpPopupMessage = new LevelUpPopupMessage ();
			levelUpPopupMessage.UseTopmostLayer = true;
			levelUpPopupMessage.Dispatch ();
		} // AnimateCardTop ()

		/// <summary>
		/// Reads the current level and exp from UserLevelDataModule, while ActivateExpIndicator
		/// used the pre-reward values, so the bar animates from the old state to the new one. At
		/// max level the shown progress is the ExtraExp progress-reward row, or 0 when that row is
		/// missing.
		/// </summary>
		private void PlayExpBarAnimation ()
		{
			ServerDataModule dataModule = GameSystem.FindModule<ServerDataModule> ();

			UserLevelDataModule userLevelModule = GameSystem.FindModule<UserLevelDataModule> ();

			int currentUserLevel = userLevelModule.Level;

			int expPoint = userLevelModule.Exp;

			LevelTableData levelTableData = LevelTableData.GetLevelTableData ();

			int maxLevelExp = 0;
			int extraExp = 0;
			if (currentUserLevel == levelTableData.MaxUserLevel)
			{
				maxLevelExp = CommonConstants ["ExtraExp"];

				string key = "ExtraExp";

				ProgressRewardRow row = dataModule.User.ProgressRewardRow.ReadByKey (key);
				if (row != null)
				{
					extraExp = row.progress;
				} // if (row != null)

				else
				{
					extraExp = 0;
				} // else

				expIndicator.PlayIncreaseAnimation (currentUserLevel, extraExp, maxLevelExp);
			} // if (currentUserLevel == levelTableData.MaxUserLevel)

			else
			{
				maxLevelExp = levelTableData.levelTable [currentUserLevel].requiredExp;

				expIndicator.PlayIncreaseAnimation (currentUserLevel, expPoint, maxLevelExp);
			} // else
		} // PlayExpBarAnimation ()

		/// <summary>
		/// Capped at 4, so 12345 also returns 4, and any negative number returns 0; it is only used
		/// to detect a growing digit count.
		/// </summary>
		private int GetNumberOfDigits (int num)
		{
			if (num >= 1000)
			{
				return 4;
			} // if (num >= 1000)

			else if (num >= 100)
			{
				return 3;
			} // else if (num >= 100)

			else if (num >= 10)
			{
				return 2;
			} // else if (num >= 10)

			else if (num >= 0)
			{
				return 1;
			} // else if (num >= 0)

			else
				return 0;
		} // GetNumberOfDigits ()

		/// <summary>
		/// Pauses the director on the final event, enables the tap-to-end block and blinks the
		/// proceed text from alpha 0 to 1 in an endless yoyo that SafeEnd stops.
		/// </summary>
		private void WaitForClick ()
		{
			directorHelper.Pause ();

			inputBlock.interactable = true;

			proceedText.gameObject.SetActive (true);

			proceedText.color = proceedText.color.OverrideAlpha (0);

			proceedBlinkTween = proceedText.DOFade (1.0f, 0.8f).SetLoops (-1, LoopType.Yoyo);
		} // WaitForClick ()
	} // class CardLevelUpPresentation
} // namespace
