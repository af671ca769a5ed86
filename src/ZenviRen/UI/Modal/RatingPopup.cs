/*
 * Shows a store-rating prompt with three answers and a background tap. Each button runs its action
 * first and then, as a second listener, a confirm sound. The background runs only NextTime,
 * without that sound. Every path reports a funnel event and closes the popup through a destroy
 * message. Player prefs are written only when PlayerPrefsModule exists and is ready; otherwise the
 * save is skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using static Melvezo.ToyModule;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using ZenviRen.UI;

namespace ZenviRen.UI.Modal
{
	public class RatingPopup : MVUIPartBehaviour
	{
		[SceneObject("./Button_NextTime")]
		private Button nextTimeButton;
		[SceneObject("./Button_NoGood")]
		private Button noGoodButton;
		[SceneObject("./Button_Interesting")]
		private Button interestingButton;
		[SceneObject("./Background")]
		private BackgroundTrigger bgTrigger;
		protected override void Awake()
		{
			base.Awake();

			nextTimeButton.onClick.AddListener(NextTime);
			nextTimeButton.onClick.AddListener(OnClickNextTime);
			noGoodButton.onClick.AddListener(NoGood);
			noGoodButton.onClick.AddListener(OnClickNoGood);
			interestingButton.onClick.AddListener(Interesting);
			interestingButton.onClick.AddListener(OnClickInteresting);

			bgTrigger.AddListener(NextTime);

			// This event is reported when the popup is created, before any answer is given.
			SendFunnel("49_Evaluation");
		}

		private void NextTime()
		{
			SendFunnel("Evaluation_NextTime");

			var playerPrefsModule = GameSystem.FindModule<PlayerPrefsModule>();
			if (playerPrefsModule != null && playerPrefsModule.PlayerPrefsReady())
			{
				// Marks the prompt for a later retry. Unlike the other answers, it does not set
				// rating_complete.
				playerPrefsModule.SaveStringIfChanged("retry_rating", "true");
			}

			Close();
		}

		private void NoGood()
		{
			SendFunnel("Evaluation_NoGood");

			new ShowhelpCenter().Dispatch();

			var playerPrefsModule = GameSystem.FindModule<PlayerPrefsModule>();
			if (playerPrefsModule != null && playerPrefsModule.PlayerPrefsReady())
			{
				playerPrefsModule.SaveStringIfChanged("rating_complete", "true");
			}

			Close();
		}

		private void Interesting()
		{
			// Completion is stored only on Android, so on other platforms the prompt is not marked
			// as done.
			if (Application.platform == RuntimePlatform.Android)
			{
				var playerPrefsModule = GameSystem.FindModule<PlayerPrefsModule>();
				if (playerPrefsModule != null && playerPrefsModule.PlayerPrefsReady())
				{
					playerPrefsModule.SaveStringIfChanged("rating_complete", "true");
				}
			}

			// Close plays the cancel sound before the store page opens, and the funnel event is
			// sent afterwards.
			Close();
			Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_APP_ID");

			SendFunnel("Evaluation_Interesting");
		}
		private void Close()
		{
			// The popup is removed by dispatching this message with its own GameObject as the
			// target.
			ZenviRen.UI.Modal.ModalModule.DestroyModalInstanceMessage destroyMessage = new ZenviRen.UI.Modal.ModalModule.DestroyModalInstanceMessage();
			destroyMessage.Target = base.gameObject;
			GameSystem.Dispatch(destroyMessage);

			SoundModule.PlayUISound(UISound.Cancel);
		}
		private void SendFunnel(string funnelInfo)
		{
			// A null or empty key sends nothing.
			if (funnelInfo.IsNullOrEmpty())
			{
				return;
			}
			ReportFunnelMessage funnelMessage = new ReportFunnelMessage();
			funnelMessage.FunnelInfo = funnelInfo;
			funnelMessage.Dispatch();
		}

		private void OnClickNextTime()
		{
			SoundModule.PlayUISound(UISound.Confirm, nextTimeButton.gameObject);
		}
		private void OnClickNoGood()
		{
			SoundModule.PlayUISound(UISound.Confirm, noGoodButton.gameObject);
		}
		private void OnClickInteresting()
		{
			SoundModule.PlayUISound(UISound.Confirm, interestingButton.gameObject);
		}
	}
}
