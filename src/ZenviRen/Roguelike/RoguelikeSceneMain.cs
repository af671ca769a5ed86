/*
 * Builds the roguelike event page screen: Awake turns the container's existing children into
 * hidden button templates, and Initialize rebuilds one button per event cut on the current page.
 * Rest, ReviseDeck and power-up choices advance the module to the next page and call Initialize
 * again, which also refreshes the page, HP and power-up labels.
 */
using System;
using System.Collections.Generic;
using ZenviRen.Localization;
using ZenviRen.Roguelike;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Roguelike
{
	using static ZenviRen.Data.DB;
	public partial class RoguelikeSceneMain : MonoBehaviour
	{
		/// <summary>
		/// Setup runs only when the game system is already initialized; otherwise nothing is
		/// registered or built.
		/// </summary>
		private void Awake()
		{
			if (GameSystem.IsInitialized)
			{
				GameSystem.RegisterObject(this);

				// Templates must be captured before Initialize, which treats the first
				// cutButtonTemplates.Count children as templates and destroys every child after
				// them.
				cutButtonTemplates = new Dictionary<string, Transform>();
				for (int i = 0; i < cutButtonContainer.childCount; ++i)
				{
					var child = cutButtonContainer.GetChild(i);
					cutButtonTemplates.Add(child.name, child);
					child.SetActive(false);
				}

				Initialize();
			}
		}

		private void OnDestroy()
		{
			if (GameSystem.IsInitialized)
			{
				GameSystem.UnregisterObject(this);
			}
		}

		public void Initialize()
		{
			// 버튼 생성
			var childCount = cutButtonTemplates.Count;
			// Removes buttons from the previous build; Unity defers Destroy to the end of the
			// frame, so indices stay stable during this loop.
			for (int i = childCount; i < cutButtonContainer.childCount; ++i)
			{
				var childToDestroy = cutButtonContainer.GetChild(i);
				Destroy(childToDestroy.gameObject);
			}

			var revisableDeck = module.UserStatus.IsRevisable();
			var recoverableRest = module.UserStatus.IsRecoverable();

			var page = module.GetCurrentEventPage();

			foreach (var cut in page)
			{
				// Lookup uses the cut's own type, so an Unknown cut gets the
				// UnknownEventNodeButton template; a type without a matching template throws.
				var buttonPrefab = cutButtonTemplates[$"{cut.Type}EventNodeButton"].GetComponent<Button>();
				var button = GameObject.Instantiate(buttonPrefab, cutButtonContainer);
				var onClickAction = GetOnClickAction(cut);
				button.onClick.AddListener(onClickAction.Invoke);
				// Registered after the type-specific listener, so selection is recorded on the
				// click itself, not when a dialog is later confirmed.
				button.onClick.AddListener(() =>
				{
					page.SelectEventNode(cut);
				});

				var buttonText = button.GetComponentInChildren<Text>();
				buttonText.CheckDefaultFont().text = GetButtonText(cut);
				button.SetActive(true);

				// Checks the cut's own type, so an Unknown cut hiding a Rest or ReviseDeck stays
				// clickable.
				if (revisableDeck == false && cut.Type == RoguelikeEventType.ReviseDeck)
				{
					button.interactable = false;
				}
				else if (recoverableRest == false && cut.Type == RoguelikeEventType.Rest)
				{
					button.interactable = false;
				}
			}

			pageNumberText.CheckDefaultFont().text = $"#{page.Number}";
			hpText.CheckDefaultFont().text = $"{module.UserStatus.Hp}/{module.UserStatus.MaxHp}";
			powerUpText.CheckDefaultFont().text = module.UserStatus.GetPowerUpListString();

			// 덱 개조 팝업 띄우기
			var lastCut = module.FindLastEventCut();
			if (lastCut is DuelEventCut duelCut)
			{
				if (duelCut.HasReward && revisableDeck)
				{
					var message = new ReviseDeckPopup.OpenMessage();
					message.IsDuelReward = true;
					message.DelayedDispatch(0f, null);
				}
			}
		}

		/// <summary>
		/// The switch only chooses the confirm step for duel, ReviseDeck and Rest cuts, which share
		/// the dialog built at the end; Unknown and PowerUp return their own handlers.
		/// </summary>
		private Action GetOnClickAction(EventCut eventCut)
		{
			Action onConfirmAction;
			var roguelikeEventType = eventCut.Type;
			switch (roguelikeEventType)
			{
				case RoguelikeEventType.DuelMainBoss:
				case RoguelikeEventType.DuelMinorBoss:
				case RoguelikeEventType.DuelNormal:
				case RoguelikeEventType.DuelAvoidable:
					onConfirmAction = () =>
					{
						// Duels only process the cut; this handler neither advances the page nor
						// rebuilds the buttons.
						eventCut.Process(module);
					};
					break;

				case RoguelikeEventType.ReviseDeck:
					onConfirmAction = () =>
					{
						eventCut.Process(module);
						module.SetupNextEventPage();
						Initialize();
					};
					break;

				case RoguelikeEventType.Rest:
					onConfirmAction = () =>
					{
						eventCut.Process(module);
						module.SetupNextEventPage();
						Initialize();
					};
					break;

				case RoguelikeEventType.Unknown:
					var unknownCut = (UnknownEventCut) eventCut;
					// Delegates to the hidden cut, so the click behaves like the real event type
					// while the label stays masked.
					return GetOnClickAction(unknownCut.ActualEventCut);

				case RoguelikeEventType.PowerUp:
					return () =>
					{
						var powerUpCut = (PowerUpEventCut) eventCut;
						var powerUp = powerUpCut.PowerUp;
						var openMessage = new ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage();
						openMessage.Description = $"파워업 {powerUp.PowerUpID}을 발견했다.\n{powerUp.Description}";
						openMessage.ConfirmText = "얻기";
						openMessage.OnConfirmAction = () =>
						{
							eventCut.Process(module);
							module.SetupNextEventPage();
							Initialize();
						};
						openMessage.CancelText = "버리기";
						// Cancel discards the power-up without processing the cut but still moves
						// to the next page.
						openMessage.OnCancelAction = () =>
						{
							module.SetupNextEventPage();
							Initialize();
						};
						openMessage.Dispatch(null);
					};

				default:
					// Thrown while Initialize builds buttons, so one unsupported type stops the
					// rest of the page from being built.
					throw new InvalidOperationException();
			}

			// The shared dialog has no cancel action and reuses the button label as its
			// description.
			return () =>
			{
				var openMessage = new ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage();
				openMessage.Description = GetButtonText(eventCut);
				openMessage.ConfirmText = "확인";
				openMessage.OnConfirmAction = onConfirmAction;
				openMessage.Dispatch(null);
			};
		}

		private string GetButtonText(EventCut eventCut)
		{
			var roguelikeEventType = eventCut.Type;
			switch (roguelikeEventType)
			{
				case RoguelikeEventType.DuelNormal:
				case RoguelikeEventType.DuelMinorBoss:
				case RoguelikeEventType.DuelMainBoss:
				{
					var duelCut = (DuelEventCut) eventCut;
					var leaderCard = CardDataRepository.GetCardData(duelCut.StageData.OpponentLeader);
					var name = LocalizationDataRepository.TranslateText(leaderCard.currentAliasKey);
					return $"전투!\n{name}";
				}

				case RoguelikeEventType.DuelAvoidable:
				{
					var duelCut = (DuelEventCut) eventCut;
					var leaderCard = CardDataRepository.GetCardData(duelCut.StageData.OpponentLeader);
					var name = LocalizationDataRepository.TranslateText(leaderCard.currentAliasKey);
					return $"(미구현)\n특별 보상 전투\n{name}";
				}

				case RoguelikeEventType.Rest:
					return "휴식\n체력+1000";

				case RoguelikeEventType.Unknown:
					return "??\n??";

				case RoguelikeEventType.ReviseDeck:
					return "카드\n획득";

				default:
					// Falls back to the enum name, so a PowerUp cut is labelled PowerUp.
					var type = eventCut.Type;
					return type.ToString();
			}
		}
	}
}
