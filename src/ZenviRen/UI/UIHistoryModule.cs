/*
 * Keeps a stack of screen history entries that is changed through messages, and handles the device
 * Escape key. A push stores an entry and broadcasts UpdateHistory with its values. A pop runs that
 * entry's OnBack; if the entry has no OnBack or the stack is empty, it clears everything and
 * switches to the main menu. When a state switch completes, the top entry is broadcast again. A
 * coroutine started at registration polls Escape every frame and acts on the first case that
 * applies: an open popup, then history, then the duel, then the main menu. SetBackButton flags can
 * mute the popup case or the history case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZenviRen.Cutscene;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using ZenviRen.UI.Modal;
using EvtaRel.Duel;
using Melvezo;
using UnityEngine;

namespace ZenviRen.UI
{
	public class UIHistoryModule : Module
	{
		[Injection]
		private MVStateModule mvStateModule;

		[Injection]
		private SceneTransition sceneTransition;

		[Injection]
		private TutorialModule tutorialModule;

		[Injection]
		private ModalModule modalModule;

		public class HistoryData
		{
			public string Name;

			public string NameKey;

			public bool IsHideBackButton;

			public Action OnBack;
		}

		public class PushHistory : MessageBase
		{
			public string Name;

			public string NameKey;

			public bool IsHideBackButton;

			public Action OnBack;
		}

		public class PopHistory : MessageBase
		{
		}

		public class UpdateHistory : MessageBase
		{
			public string Name;

			public string NameKey;

			public bool IsHideBackButton;
		}

		public class ClearHistory : MessageBase
		{
		}

		public class CallUpdateHistory : MessageBase
		{
		}

		public class SetBackButton : MessageBase
		{
			public bool? LockSceneTranslate;

			public bool? LockPopupClose;
		}

		/// <summary>
		/// The top entry is the current screen. The message handlers and the back-button coroutine
		/// both read and change this stack.
		/// </summary>
		private Stack<HistoryData> historyStack = new Stack<HistoryData>();

		/// <summary>
		/// Both lock flags start false and keep their value until a later SetBackButton message
		/// changes them.
		/// </summary>
		private bool LockSceneTranslate;

		private bool LockPopupClose;

		public override void OnRegistered()
		{
			base.OnRegistered();
			// The coroutine loops forever, so starting it once here covers the module's whole
			// lifetime.
			Chore.Execute(BackButtonChore);
		}

		[Handler]
		private void OnHandler(PushHistory msg)
		{
			historyStack.Push(new HistoryData
			{
				Name = msg.Name,
				NameKey = msg.NameKey,
				IsHideBackButton = msg.IsHideBackButton,
				OnBack = msg.OnBack
			});
			// Listeners receive the new top right away. OnBack stays only on the stack, because
			// UpdateHistory has no field for it.
			new UpdateHistory
			{
				Name = msg.Name,
				NameKey = msg.NameKey,
				IsHideBackButton = msg.IsHideBackButton
			}.Dispatch();
		}

		[Handler]
		private void OnHandler(PopHistory msg)
		{
			// An empty stack gives null here instead of letting Pop throw.
			HistoryData historyData = ((historyStack.Count <= 0) ? null : historyStack.Pop());
			// A callback replaces the default behaviour, and the other entries stay on the stack.
			// For example, with stack [A, B with OnBack], B is popped, its callback runs and A
			// becomes the top.
			if (historyData != null && historyData.OnBack != null)
			{
				historyData.OnBack();
				return;
			}
			// This point is reached with an empty stack or with an entry that has no callback, and
			// the whole history is discarded.
			historyStack.Clear();
			new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
			// Only a popped entry named exactly "Campain" also sends the placement request.
			if (historyData != null && !string.IsNullOrEmpty(historyData.Name) && historyData.Name == "Campain")
			{
				new ToyModule.CreateTapjoyPlacement
				{
					placementID = "EnterLobby2"
				}.Dispatch();
			}
		}

		[Handler]
		private void OnHandler(ClearHistory msg)
		{
			historyStack.Clear();
		}

		[Handler]
		private void OnHandler(CallUpdateHistory msg)
		{
			SendUpdateHistory();
		}

		[Handler]
		private void OnHandler(SetBackButton msg)
		{
			// A null field leaves the current flag unchanged, so a caller can set one lock without
			// touching the other.
			if (msg.LockSceneTranslate.HasValue)
			{
				LockSceneTranslate = msg.LockSceneTranslate.Value;
			}
			if (msg.LockPopupClose.HasValue)
			{
				LockPopupClose = msg.LockPopupClose.Value;
			}
			Debug.Log("Set BackButton LockSceneTranslate: " + LockSceneTranslate + " LockPopupClose:" + LockPopupClose);
		}

		[Handler]
		private void OnHandler(MVStateModule.StateSwitchComplete msg)
		{
			SendUpdateHistory();
		}

		private void SendUpdateHistory()
		{
			// Nothing is broadcast when the stack is empty.
			HistoryData historyData = ((historyStack.Count <= 0) ? null : historyStack.Peek());
			if (historyData != null)
			{
				new UpdateHistory
				{
					Name = historyData.Name,
					NameKey = historyData.NameKey,
					IsHideBackButton = historyData.IsHideBackButton
				}.Dispatch();
			}
		}

		private IEnumerator BackButtonChore()
		{
			while (true)
			{
				// Yielding first waits one frame per pass. GetKeyDown is true only on the frame of
				// the press, so each press is handled once.
				yield return null;
				if (!Input.GetKeyDown(KeyCode.Escape))
				{
					continue;
				}
				// During tutorials or a scene transition the press is ignored completely.
				bool HideORF = JoinBattleLineModule.IsTutorial || tutorialModule.HideBackButton();
				if (HideORF || sceneTransition.InTransition())
				{
					continue;
				}
				IPopup currentPopup = modalModule.GetCurrentPopup();
				// Open popups come first. A popup with UseBackButton false falls through to the
				// history case.
				if (currentPopup != null && currentPopup.UseBackButton)
				{
					// While this lock is set, a press on a popup is ignored and does not fall
					// through to history.
					if (LockPopupClose)
					{
						continue;
					}
					Debug.Log("Click Popup BackButton");
					ClosePopupRequest request = new ClosePopupRequest
					{
						Popup = currentPopup,
						ByBackButton = true
					};
					// The loop waits for the close reply, so presses made during the close are not
					// read.
					yield return WaitFor.Reply(request, null);
				}
				else if (historyStack.Count > 0)
				{
					// With a non-empty stack and the lock set, the press does nothing.
					if (!LockSceneTranslate)
					{
						Debug.Log("Click History BackButton");
						new PopHistory().Dispatch();
					}
				}
				else if (mvStateModule.CurrentState == MVStateModule.State.Duel)
				{
					// This branch runs only when the history is empty and the state is a duel.
					DuelModule duelModule = GameSystem.FindModule<DuelModule>();
					Duel duel = ((duelModule != null) ? duelModule.Duel : null);
					DialogueBase dialogueBase = UnityEngine.Object.FindObjectOfType<DialogueBase>();
					if (duel != null)
					{
						// After the first turn the option menu opens. At turn 0, only a campaign
						// stage with a DialogueBase in the scene offers the way back to the world
						// map; every other case does nothing.
						if (duel.Turn > 0)
						{
							new ModalModule.OpenOptionMenu
							{
								IsDuel = true
							}.Dispatch();
						}
						else if (dialogueBase != null && duel.DuelType == DuelParameter.DuelType.CampaignStage)
						{
							new ModalModule.OpenDialogueMessage
							{
								Description = LocalizationDataRepository.TranslateText("Text/Campain/BackToWorldMap"),
								CancelText = LocalizationDataRepository.TranslateText("Text/Button/Cancel"),
								ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
								OnConfirmAction = delegate
								{
									new MVStateModule.SwitchToWorldmap
									{
										// The delegate captures duel, so StageID is read when the
										// player confirms, not when the dialogue opens.
										InitialStageID = duel.StageID
									}.Dispatch();
								}
							}.Dispatch();
						}
					}
				}
				else if (mvStateModule.CurrentState == MVStateModule.State.MainMenu)
				{
					// With empty history on the main menu, the press asks for confirmation before
					// quitting the application.
					new ModalModule.OpenDialogueMessage
					{
						Description = LocalizationDataRepository.TranslateText("Text/Modal/GameExit"),
						ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
						CancelText = LocalizationDataRepository.TranslateText("Text/Button/Cancel"),
						OnConfirmAction = delegate
						{
							Application.Quit();
						}
					}.Dispatch();
				}
			}
		}
	}
}
