/*
 * Shows a PVP match result panel. On registration it instantiates the panel from a bundled prefab
 * under the canvas root, caches its five text fields and hides it. A ShowResultView message fills
 * those texts with the winner, loser, elapsed time and per-player card counts, then slides the
 * panel down into place. Both the Close and OK clicks slide it back up and deactivate it when the
 * tween ends.
 */
using ZenviRen.Localization;
using EvtaRel;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using System;
using UnityEngine;
using UnityEngine.UI;
using static MVUIInputModule;

namespace ZenviRen.UI.PVP
{
	public partial class ResultView : Module
	{
		private GameObject resultView;
		private GameObject resultViewPrefab;
		#region Fields
		[SceneObject("Root/Canvas")]
		private Transform root;
		private Text winText;
		private Text loseText;
		private Text timeText;
		private Text winnerDeckText;
		private Text loserDeckText;

		#endregion

		#region Unity

		public override void OnRegistered()
		{
			// The guard keeps a repeated registration from instantiating a second panel, and the
			// text lookups only run alongside that instantiation.
			if (resultView == null)
			{
				resultViewPrefab = BundleResources.Load<GameObject>("Prefabs/UI/ResultView(Temp)");
				resultView = GameObject.Instantiate(resultViewPrefab, root);
				resultView.name = "ResultView";

				winText = resultView.FindChildByName<Text>("WinText");
				loseText = resultView.FindChildByName<Text>("LoseText");
				timeText = resultView.FindChildByName<Text>("TimeText");
				winnerDeckText = resultView.FindChildByName<Text>("WinnerDeckText");
				loserDeckText = resultView.FindChildByName<Text>("LoserDeckText");

				// 비활성화
				resultView.SetActive(false);
			}
		}
		#endregion

		#region Method
		// 결과창 초기화
		[Handler]
		private void OnShowResultView(ShowResultView msg)
		{
			Sequence seq = null;
			// Texts are filled before the sequence starts, so the panel has its new content when
			// it becomes visible.
			CreateInfomation(msg);

			seq = DOTween.Sequence();
			// The position is reset on each show because closing leaves the panel at y=300; it is
			// set before activation so the panel never appears at a stale spot.
			seq.AppendCallbackFix(() => resultView.transform.localPosition = new UnityEngine.Vector3(0, 300, 0));
			seq.AppendIntervalFix(0.2f);
			seq.AppendCallbackFix(() => resultView.SetActive(true));
			seq.Append(resultView.transform.DOLocalMoveY(0, 0.3f).SetEase(Ease.OutExpo));
		}

		// 정보 입력
		private void CreateInfomation(ShowResultView msg)
		{
			winText.CheckDefaultFont().text = "<size=45>WIN</size>     " + msg.Winner;
			loseText.CheckDefaultFont().text = "<size=45>LOSE</size>     " + msg.Loser;
			// Minutes and Seconds are TimeSpan components, not totals, so an elapsed time of
			// 1:05:30 shows as "5 min : 30 sec".
			timeText.CheckDefaultFont().text = "<size=45>TOTAL   TIME</size>\n" + string.Format("{0} min   :   {1} sec", msg.ElapsedTime.Minutes, msg.ElapsedTime.Seconds);
			winnerDeckText.CheckDefaultFont().text = "<size=45>" + msg.Winner + "'s   HISTORY</size>\n" + string.Format("RECRUIT CHARACTER :  {0}\nUSE ACTION CARD :  {1}", msg.UsedCharacterCardOfWinner, msg.UsedActionCardOfWinner);
			loserDeckText.CheckDefaultFont().text = "<size=45>" + msg.Loser + "'s   HISTORY</size>\n" + string.Format("RECRUIT CHARACTER :  {0}\nUSE ACTION CARD :  {1}", msg.UsedCharacterCardOfLoser, msg.UsedActionCardOfLoser);
		}

		// 결과창 종료
		[Handler("ResultView/Close")]
		private void OnCloseButton(MVUIClick msg)
		{
			Sequence seq = null;

			seq = DOTween.Sequence();
			seq.Append(resultView.transform.DOLocalMoveY(300, 0.2f).SetEase(Ease.InExpo));

			// Deactivation waits for the tween to complete so the upward slide stays visible.
			seq.OnComplete(() => { resultView.SetActive(false); });
		}

		// 결과창 종료
		[Handler("ResultView/OK")]
		private void OnOKButton(MVUIClick msg)
		{
			Sequence seq = null;

			seq = DOTween.Sequence();
			seq.Append(resultView.transform.DOLocalMoveY(300, 0.2f).SetEase(Ease.InExpo));
			seq.OnComplete(() => { resultView.SetActive(false); });
		}
		#endregion

		#region Class
		/// <summary>
		/// Message payload that triggers OnShowResultView; CreateInfomation reads its names,
		/// elapsed time and card counts.
		/// </summary>
		public class ShowResultView : MessageBase
		{
			public EvtaRel.Duel.DuelParameter.DuelType DuelType { get; set; }
			public string Winner { get; set; }
			public string Loser { get; set; }
			public PlayerNo WinnerNo { get; set; }
			public PlayerNo LoserNo { get; set; }
			public TimeSpan ElapsedTime { get; set; }
			public int UsedCharacterCardOfWinner { get; set; }
			public int UsedActionCardOfWinner { get; set; }
			public int UsedCharacterCardOfLoser { get; set; }
			public int UsedActionCardOfLoser { get; set; }
		}
		#endregion
	}
}
