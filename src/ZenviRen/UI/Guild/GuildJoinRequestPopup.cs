/*
 * Popup that lists pending guild join requests. Awake wires the background and the close button to
 * Close, each with its own sound, and starts the object inactive. The Show handler hides the popup
 * through its canvas group and activates it. It then waits one frame, resets and fills the list,
 * and reveals and opens the popup. The Update handler refills the list in place, without the frame
 * wait or opening. Both handlers treat a null list as empty and show the noList marker whenever
 * the list has no rows.
 */
using System.Collections;
using System.Collections.Generic;
using ZenviRen.Sound;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
	public partial class GuildJoinRequestPopup : BasePopup
	{
		[SerializeField] private GameObject noList;
		public class Show : MessageBase
		{
			public List<GuildJoinRequestScrollData> JoinRequestDataList;
		}

		public class Update : MessageBase
		{
			public List<GuildJoinRequestScrollData> JoinRequestDataList;
		}

		[SceneObject("./")]
		private CanvasGroup canvasGroup;

		[SceneObject("./Background")]
		private BackgroundTrigger bgTrigger;

		[SceneObject("./CloseButton")]
		private Button closeButton;

		[SceneObject("./ScrollRect")]
		private MVScrollRect scrollRect;

		protected override void Awake()
		{
			base.Awake();
			bgTrigger.AddListener(delegate
			{
				Close();
				SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
			});
			closeButton.onClick.AddListener(delegate
			{
				Close();
				SoundModule.PlayUISound(UISound.Confirm, bgTrigger.gameObject);
			});
			// Starts hidden; only the Show handler activates it again.
			gameObject.SetActive(false);
		}

		[Handler]
		private IEnumerator OnHandler(Show msg)
		{
			// Alpha 0 keeps the popup invisible while it is active but not yet filled.
			canvasGroup.alpha = 0f;
			gameObject.SetActive(true);
			yield return null;
			scrollRect.Init();
			// For example, a list of 2 rows fills the scroll and hides noList, while an empty list
			// shows noList.
			if (msg.JoinRequestDataList != null)
			{
				scrollRect.SetData(msg.JoinRequestDataList);
				noList.SetActive(msg.JoinRequestDataList.Count == 0);
			}
			else
			{
				scrollRect.SetData(new List<IScrollItemData>());
				noList.SetActive(true);
			}
			canvasGroup.alpha = 1f;
			Open();
		}

		[Handler]
		private void OnHandler(Update msg)
		{
			scrollRect.Init();
			if (msg.JoinRequestDataList == null)
			{
				scrollRect.SetData(new List<IScrollItemData>());
				noList.SetActive(true);
			}
			else
			{
				scrollRect.SetData(msg.JoinRequestDataList);
				noList.SetActive(msg.JoinRequestDataList.Count == 0);
			}
		}
	}
}
