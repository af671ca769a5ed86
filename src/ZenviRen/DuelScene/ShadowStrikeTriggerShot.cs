/*
 * Shows cardDesc in the center. Once its holder is created, the shadow strike message is
 * dispatched from the initialize callback instead of the timeline. If any leaders are targeted, a
 * leader damage message follows at the absolute LeaderAttackStartTime, and the shot grows by
 * LeaderAttackDuration.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using EvtaRel;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	public class ShadowStrikeTriggerShot : TriggerShotBase
	{
		public ShadowStrikeTriggerShot(TriggerPresentationData trigger, PlayerNo playerNo, CardDesc cardDesc,
			List<Leader> leaderTargets, bool isFromMyPlayer)
		{
			var timing = trigger.TriggerTiming;

			// RemoveDelay is the gap between the two timing keys: EffectStartTime 0.5 and
			// DestroyStartTime 2 give 1.5.
			messages.Add(duration, new ShowCenterCardFromLibraryMessage
			{
				Player = playerNo, CardToShow = cardDesc, IsRemove = false,
				OnInitialize = (holder =>
				{
					ShadowStrikeTriggerMessage msg = new ShadowStrikeTriggerMessage();
					{
						msg.CardHolder = holder;
						msg.Trigger = trigger;
					}
					// Dispatched when the holder exists, so its timing follows the center card
					// display, not the messages timeline.
					msg.Dispatch();
				}),
				RemoveDelay = timing["DestroyStartTime"] - timing["EffectStartTime"]
			});

			duration += trigger.Duration;

			// 듀엘 중 리더에 데미지
			if (leaderTargets.Count != 0)
			{
				messages.Add(timing["LeaderAttackStartTime"], new ShadowStrikeLeaderTriggerMessage
				{
					LeaderTargets = leaderTargets, Trigger = trigger, IsFromMyPlayer = isFromMyPlayer
				});

				duration += trigger.TriggerTiming["LeaderAttackDuration"];
			}
		}
	}
}
