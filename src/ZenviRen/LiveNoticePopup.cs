/*
 * A system popup that shows a notice text and closes itself after a delay. Initialize sets the
 * text and opens the popup, and the open sequence switches the selector to Show. OnOpen then
 * schedules a private CloseCall message whose handler calls Close. The close sequence switches the
 * selector to Hide and runs for about half a second.
 */
using ZenviRen.Localization;
using ZenviRen.UI;
using ZenviRen.UI.StateSelector;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using Tween = DG.Tweening.Tween;

namespace ZenviRen
{
	public class LiveNoticePopup : BasePopup
	{
		[SceneObject("./FixFrame/NoticeBg")] private TweenSelector_V3 selector;
		[SceneObject("./FixFrame/NoticeBg/NoticeText")] private Text noticeText;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public LiveNoticePopup()
		{
		}

		private class CloseCall : MessageBase
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public CloseCall()
			{
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void Awake()
		{
			base.Awake();
			OnOpen = delegate
			{
				// Dispatched with a 3f delay each time the popup opens; the CloseCall handler
				// below closes the popup.
				new CloseCall().DelayedDispatch(3f);
			};
			IsSytemPopup = true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Initialize(string noticeMessage)
		{
			noticeText.CheckDefaultFont().text = noticeMessage;

			Open();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[Handler]
		void OnHandle(CloseCall msg)
		{
			Close();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override Tween GetOpenSequence()
		{
			var seq = DOTween.Sequence();

			seq.AppendCallbackFix(() => selector.Set("Show"));

			return seq;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override Tween GetCloseSequence()
		{
			// Unity's null check is also true for a destroyed object, and in that case no close
			// sequence is built.
			if (gameObject == null)
				return null; 
			
			var seq = DOTween.Sequence();
			
			// A near-zero empty tween placed first, so the Hide callback sits at about 0.0001 s
			// rather than at time zero.
			seq.Append(DOTween.To(() => 0f, v => { }, 0f, 0.0001f));
			seq.AppendCallbackFix(() => selector.Set("Hide"));

			// An empty 0.5 s tween joined at the Hide callback's position, so the sequence lasts
			// about 0.5001 s before it completes.
			seq.Join(DOTween.To(() => 0f, v => { }, 0f, 0.5f));
			
			return seq; 
		}
	}
}
