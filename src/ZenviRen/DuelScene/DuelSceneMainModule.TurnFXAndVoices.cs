/*
 * Plays duel presentation around turns and the end of a duel: turn banners, a fade-and-burst for
 * destroyed counter cards, the leader's entrance voice and the result flow. RunDuelResult is a
 * coroutine. After an optional UI reconnect, it records the opponent's revealed cards, then either
 * sends an observer to the main menu or finishes the duel and shows the result. PlayEntranceVoice
 * and PauseEntranceVoice share voiceTracker, vsEntranceDirectorHelper and entranceSequence to hold
 * the entrance while the voice runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Duel;
using DG.Tweening;
using ZenviRen.AssetBundle;
using Melvezo;
using ZenviRen.Presentation;
using IxmeZa;
using UnityEngine;
using ZenviRen.Protocol;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using ZenviRen.CommonTools;

namespace ZenviRen.DuelScene
{
	public partial class DuelSceneMainModule : Module
	{
		private enum SlotEventState
		{
			Default,
			Pushed,
			Drag,
			SlotDontCare,
		}

		private void PlayTurnFX(PlayerNo playerNo)
		{
			bool isMyTurn = playerNo == MyPlayerNo;
			string prefabPath = isMyTurn ? "Prefabs/FX/fx_my_turn" : "Prefabs/FX/fx_enemy_turn";
			EffectTool.PlayOnce(prefabPath, backLayersTransform, true, delegate(GameObject gobj)
				{
					// Placing the effect one index past Background puts it directly after the
					// background among its siblings, so it draws above the background but under
					// later siblings.
					gobj.transform.SetSiblingIndex(Background.transform.GetSiblingIndex() + 1);
				}, null);
		}

		private IEnumerator RunDuelResult(ShowDuelResultMessage msg)
		{
			MainUIModule mainUIModule = GameSystem.FindModule<MainUIModule>();
			
			// After a disconnect, the MainUI scene is reloaded, and the coroutine waits for its
			// load message before reconnecting.
			if (mainUIModule.IsDisconnected)
			{
				AssetBundleManager.LoadScene("MainUI", true, null);
				yield return WaitFor.Message<MVSceneLoadModule.LoadCompleted>("MainUI");
				Debug.Log("MainUI reload complete");
				mainUIModule.Reconnect();
			}

			CardModule cardModule = GameSystem.FindModule<CardModule>();

			Player opponentPlayer = Duel.OpponentPlayer;

			List<string> showedCardRecords = new List<string>();
			// Dictionary keys are unique, so each card the opponent showed is reported once.
			showedCardRecords.AddRange(opponentPlayer.ShowedCardRecords.Keys);

			cardModule.AddSeenCard(showedCardRecords, null);

			if (GameSystem.Config.GetBool("SaveObserveData", false))
			{
				DuelSceneParameter param = GameSystem.FindModule<DuelSceneMainModule>().DuelSceneParameter;
				DuelSnapshot.SaveReplayDuel(param);
			}
			// When an observer module exists, the duel is not finished here; the state switches
			// straight to the main menu.
			if (GameSystem.FindModule<ObserverDuelModule>() != null)
			{
				new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch(null);
			}
			else
			{
				// The result screen appears only in the success callback, with true only for a Win
				// result.
				duelModule.Finish(msg.Result, 
					() => ShowDuelResult(msg.Result == PVPResult.Win), 
					() => Trace.Error("(Network)DuelModule.Finish() Failed"));
			}
		}

		private void PlayLeaveMessage(EvtaRel.PlayerNo playerNo)
		{
			PlayTurnSideEffect(playerNo);
		}

		private void PlayCounterCardExplosion(CardView cardView)
		{
			CanvasGroup canvGroup = cardView.GetOrAddComponent<CanvasGroup>();
			// The card fades from alpha 1 to 0 over 0.5 seconds; the burst plays and the card
			// object is destroyed only after the fade completes.
			DOVirtual.Float(1f, 0f, 0.5f, delegate(float t)
			{
				canvGroup.alpha = t;
			}).OnComplete(delegate
			{
				PlayableDirectorHelper director = DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_CardDestroy", FrontLayersTransform, null, null, true);
				RectTransform rectTransform = director.GetOrAddComponent<RectTransform>();
				// The burst uses a fixed anchored position and a 3x scale within
				// FrontLayersTransform, not the card's own position.
				rectTransform.anchoredPosition = new Vector2(0f, 91f);
				rectTransform.localScale = Vector3.one * 3f;
				Object.Destroy(cardView.gameObject);
			});
		}

		private void PlayEntranceVoice(float duration)
		{
			float voiceLength = VoiceHelper.PlayVoice(Battlefield.MyLeader.Name, VoiceHelper.VoiceType.MatchingScene, 0, 0f);
			// A voice length of zero or less schedules nothing, so this call never resumes the
			// entrance.
			if (voiceLength > 0f)
			{
				// When the voice ends, the director and the sequence resume if they were paused,
				// which undoes PauseEntranceVoice.
				voiceTracker = DOVirtualEx.DelayedCallFix(voiceLength, delegate
				{
					if (vsEntranceDirectorHelper.IsPaused)
					{
						vsEntranceDirectorHelper.Play();
					}
					if (this.entranceSequence != null && !this.entranceSequence.IsPlaying())
						this.entranceSequence.Play();
				});
			}
		}

		private void PauseEntranceVoice(float duration)
		{
			// Pausing happens only while the delayed call is still pending, so a resume is still
			// scheduled.
			if (voiceTracker != null && voiceTracker.IsPlaying())
			{
				vsEntranceDirectorHelper.Pause();
				if (entranceSequence != null && entranceSequence.IsPlaying())
				{
					entranceSequence.Pause();
				}
			}
		}

		private void CheckCardEffectVisual(HashSet<Slot> targetSlots, SlotEnum mainTarget)
		{
			// The sets are not cleared here, so slots from earlier calls stay in noEffect and
			// notSelected.
			foreach (Slot slot in targetSlots)
			{
				if (slot.SlotEnum != mainTarget)
				{
					noEffect.Add(slot);
				}
			}
			foreach (Slot slot2 in battlefield.Slots)
			{
				if (!selected.Contains(slot2))
				{
					notSelected.Add(slot2);
				}
			}
		}
		/// <summary>
		/// Holds the delayed resume from PlayEntranceVoice; PauseEntranceVoice reads it to tell
		/// whether the voice is still running.
		/// </summary>
		private Tween voiceTracker;
		private readonly HashSet<Slot> noEffect = new HashSet<Slot>(), selected = new HashSet<Slot>(), notSelected = new HashSet<Slot>();
	}
}
