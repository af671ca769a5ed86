/*
 * Drives the matching screen. Back and cancel share one handler. An Initilize message sets the
 * title key. LockBackButton disables both buttons and locks scene translation in the history
 * module. A press plays a cancel sound, disables both buttons, and cancels the queue.
 */
using ZenviRen.Sound;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen
{
	public class MatchingSceneMain : MVUIPartBehaviour
	{
		public class Initilize : MessageBase
		{
			public string TitleKey;
		}

		[Injection]
		private DeckModule deckModule;

		[SceneObject("./Text_Title")]
		private Text titleText;
		
		[SceneObject("./Button_Back")]
		private Button backButton;

		[SceneObject("./Button_Cancel")]
		private Button cancelButton;

		[SceneObject("./Text_Comment")]
		private Text descriptionText;

		protected override void Awake()
		{
			base.Awake();

			backButton.onClick.AddListener(OnBackButton);
			cancelButton.onClick.AddListener(OnBackButton);
			descriptionText.SetTextTranslator("Text/MatchingScene/ReadyButtonWaiting");
		}

		[Handler]
		private void Handler(Initilize msg)
		{
			titleText.SetTextTranslator(msg.TitleKey);
		}

		[Handler]
		private void OnLockBackButton(QueueModuleBase.LockBackButton msg)
		{
			backButton.interactable = false;
			cancelButton.interactable = false;
			new UI.UIHistoryModule.SetBackButton()
				{
					LockSceneTranslate = true
			}.Dispatch(null);
		}

		private void OnBackButton()
		{
			SoundModule.PlayUISound(UISound.Cancel, gameObject);
			
			// Both buttons are disabled before Cancel, so a second press on either cannot call
			// Cancel again.
			backButton.interactable = false;
			cancelButton.interactable = false;

			var queueModule = GameSystem.FindModule<QueueModuleBase>();
			queueModule.Cancel();
		}
	}
}
