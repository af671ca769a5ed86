/*
 * Keeps the main-menu layout canvas and the tutorial canvas alive across scene loads, and routes
 * bottom-menu calls to the BottomMainMenu component. On registration both canvases are marked
 * DontDestroyOnLoad. Disconnect destroys them. Reconnect finds them again by name, rebinds the
 * menu and the tutorial module, and hides the menu. Each bottom-menu click handler plays a click
 * sound and does nothing more when the state module is already in the target state. Otherwise it
 * dispatches a state switch and then closes all popups.
 */
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using Melvezo;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static UnityEngine.Object;

namespace ZenviRen
{
	public class MainUIModule : Module
	{
		[Injection]
		private MVStateModule stateModule;

		[SceneObject("MainUILayoutCanvas")]
		private Canvas layoutCanvas;

		[SceneObject("UITutorialCanvas")]
		private Canvas uiTutorialCanvas;
		
		[SceneObject("BottomMainMenu")]
		private UI.MainMenu.BottomMainMenu bottomMainMenu;
		
		/// <summary>
		/// Disconnect sets this and Reconnect clears it, so a second Reconnect without a Disconnect
		/// in between returns at once.
		/// </summary>
		public bool IsDisconnected { get; private set; }

		public override void OnRegistered()
		{
			DontDestroyOnLoad(layoutCanvas.gameObject);
			DontDestroyOnLoad(uiTutorialCanvas.gameObject);

			var scene = SceneManager.GetSceneByName("MainMenuScene");
			// When MainMenuScene is not loaded at registration, the menu starts hidden with no
			// animation.
			if (!scene.isLoaded)
			{
				ShowLayout(false, UI.MainMenu.State.Hide, true);
			}
		}
		
		public void Disconnect()
		{
			Destroy(layoutCanvas.gameObject);
			Destroy(uiTutorialCanvas.gameObject);

			IsDisconnected = true;
		}

		public void Reconnect()
		{
			if (IsDisconnected == false)
			{
				return;
			}
			
			IsDisconnected = false;

			// The old canvas objects were destroyed in Disconnect, so the fields are re-resolved
			// by GameObject name from whatever scene is now loaded.
			layoutCanvas = GameObject.Find("MainUILayoutCanvas").GetComponent<Canvas>();
			uiTutorialCanvas = GameObject.Find("UITutorialCanvas").GetComponent<Canvas>();

			SceneManagerEx.RemoveEmptyScenes();

			// The canvas camera is only reassigned when the global flag is on.
			if (GlobalConfig.useMainUICanvasCameraUpdater)
			{
				UpdateCanvasCamera();
			}
			
			// The menu component lived under the destroyed canvas, so it is looked up again under
			// the new one before any ShowLayout call uses it.
			bottomMainMenu = layoutCanvas.GetComponentInChildren<UI.MainMenu.BottomMainMenu>();
			DontDestroyOnLoad(layoutCanvas.gameObject);
			DontDestroyOnLoad(uiTutorialCanvas.gameObject);
			
			var tutorialModule = GameSystem.FindModule<TutorialModule>();
			tutorialModule?.Reconnect(uiTutorialCanvas.gameObject);

			ShowLayout(false, UI.MainMenu.State.Hide, true);
		}
		
		/// <summary>
		/// Each UI-layer camera is assigned in turn, so the last one in Camera.allCameras wins.
		/// Camera.main, if present, is applied after them and overrides them. For example, with UI
		/// camera A and main camera M, both canvases end on M.
		/// </summary>
		public void UpdateCanvasCamera()
		{
			var cameraList = Camera.allCameras;
			for (var i=0; i<cameraList.Length; ++i)
			{
				var camera = cameraList[i];
				if (camera.gameObject.layer != LayerMask.NameToLayer("UI"))
					continue;

				SetCanvasCamera(camera);
			}
			var mainCamera = Camera.main;
			if (mainCamera != null)
				SetCanvasCamera(mainCamera);
		}

		private void SetCanvasCamera(Camera camera)
		{
			layoutCanvas.worldCamera = camera;
			uiTutorialCanvas.worldCamera = camera;
		}

		/// <summary>
		/// Unlike SetCanvasCamera, this leaves the tutorial canvas camera unchanged.
		/// </summary>
		public void SetLayoutCanvasCamera(Camera camera)
		{
			layoutCanvas.worldCamera = camera;
		}

		public void ShowLayout(bool showUserprofile, UI.MainMenu.State state, bool isFast = false)
		{
			ShowMainMenu(state, isFast);
		}

		public void ShowMainMenu(UI.MainMenu.State state, bool isFast = false)
		{
			bottomMainMenu.ShowMainMenu(state, isFast);
		}

		public void SelectButton(UI.MainMenu.ButtonType type, params UI.MainMenu.ButtonType[] disables)
		{
			bottomMainMenu.SelectButton(type, disables);
		}

		public void BackButton(UI.MainMenu.ButtonType type, params UI.MainMenu.ButtonType[] disables)
		{
			bottomMainMenu.BackButton(type, disables);
		}

		public UI.MainMenu.State GetMainMenuState()
		{
			return bottomMainMenu.LastState;
		}

		[Handler]
		private void Handler(InitialExecution.Focused msg)
		{
			if (msg.Focus)
			{
			}
		}

		[Handler("MainMenu/Mission")]
		private void OnMissionButton(MVUIInputModule.MVUIClick msg)
		{
			SoundModule.PlayUISound(UISound.Click);
			
			// Re-selecting the current tab still plays the click sound but dispatches nothing, so
			// open popups stay open.
			if (stateModule.CurrentState == MVStateModule.State.MainMenu)
			{
				return;
			}
			// The state switch is dispatched before CloseAllPopup.
			new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch(null);

			new ModalModule.CloseAllPopup().Dispatch(null);
		}
		
		[Handler("MainMenu/Battle")]
		private void OnBattleButton(MVUIInputModule.MVUIClick msg)
		{
			SoundModule.PlayUISound(UISound.Click);

			if (stateModule.CurrentState == MVStateModule.State.Battle)
			{
				return;
			}
			
			new MVStateModule.SwitchToState(MVStateModule.State.Battle).Dispatch(null);
			
			new ModalModule.CloseAllPopup().Dispatch(null);
		}

		[Handler("MainMenu/DeckEditor")]
		private void OnDeckEditorButton(MVUIInputModule.MVUIClick msg)
		{
			SoundModule.PlayUISound(UISound.Click);
			
			if (stateModule.CurrentState == MVStateModule.State.DeckEditor)
			{
				return;
			}
			new MVStateModule.SwitchToState(MVStateModule.State.DeckEditor).Dispatch(null);			
			
			new ModalModule.CloseAllPopup().Dispatch(null);
		}


		[Handler("MainMenu/Community")]
		private void OnGuildButton(MVUIInputModule.MVUIClick msg)
		{
			SoundModule.PlayUISound(UISound.Click);

			if (stateModule.CurrentState == MVStateModule.State.Guild)
			{
				return;
			}
			new MVStateModule.SwitchToState(MVStateModule.State.Guild).Dispatch(null);
			
			new ModalModule.CloseAllPopup().Dispatch(null);
		}

		[Handler("MainMenu/Shop")]
		private void OnShopButton(MVUIInputModule.MVUIClick msg)
		{
			SoundModule.PlayUISound(UISound.Click);

			if (stateModule.CurrentState == MVStateModule.State.Shop)
			{
				return;
			}
			// The shop uses its own SwitchToShop message, while the early-return check above still
			// compares against State.Shop.
			new MVStateModule.SwitchToShop().Dispatch(null);

			new ModalModule.CloseAllPopup().Dispatch(null);
		}

		[Handler]
		private void SetBottomMenuIndicatorStatus(ReddotMessage.SetBottomMenuIndictorCall msg)
		{
			bottomMainMenu.SetButtonIndicator(msg.Type, msg.Value);
		}

		[Handler]
		private void OnHandle(UnlockMessage.UnlockChangedCall msg)
		{
			// default(State) is the enum's zero value. Only in that state is the menu shown
			// quickly on an unlock change; any other state is left as it is.
			if (GetMainMenuState() == default(UI.MainMenu.State))
			{
				ShowMainMenu(UI.MainMenu.State.Show, true);
			}
		} 
	}
}
