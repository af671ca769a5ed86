using System;
using System.Collections.Generic;
using ZenviRen.UI;
using ZenviRen.UI.Modal;

namespace ZenviRen.Presentation
{
	public static class RewardPresentationHelper
	{
		public static void Play(List<MailRewardData> datas, Action onComplete)
		{
			// Tracks whether anything took onComplete, so it is invoked here only when nothing
			// else will.
			bool played = false;

			//리더 카드를 가장 먼저 보여줌
			MailRewardData leader = datas.Find((reward)=> reward.ProductType == "Leader");
			// Built before the leader check, so any leader entry stays in its list.
			RandomBoxWithinPopupMessage randomBoxPopup = new RandomBoxWithinPopupMessage(datas);

			if(leader != null)
			{
				//리더 얻음을 보여줌
				ShowLeaderGet leaderGet = new ShowLeaderGet();
				leaderGet.LeaderName = leader.ProductName;
				leaderGet.OnComplete = () =>
				{
					if (!randomBoxPopup.TryToOpenRandomBoxAndPopup(onComplete) && (onComplete != null))
					{
						onComplete();
					}
				};
				leaderGet.Dispatch(null);
				played = true;
			}


			// When a leader was shown, the popup opens after it and takes onComplete there.
			if (leader == null && randomBoxPopup.TryToOpenRandomBoxAndPopup(onComplete))
			{
				played = true;
			}

			if (!played && (onComplete != null))
			{
				//아무것도 못얻은 경우
				onComplete();
			}
		}
	}
}
