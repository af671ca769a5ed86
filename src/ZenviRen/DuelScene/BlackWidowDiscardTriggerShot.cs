/*
 * Queues a trigger start effect and a discard message at the same offset. The discard message gets
 * the card transforms and the player flag, and the shot is then extended by the trigger's
 * duration.
 */
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using Melvezo;
using Sirenix.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	public class BlackWidowDiscardTriggerShot : TriggerShotBase
	{
		public BlackWidowDiscardTriggerShot(ZenviRen.Data.TriggerPresentationData trigger, Slot from, List<Transform> cardList, bool isMyPlayer) 
		{
			
			messages.Add(duration,
				new TriggerStartEffect {
					From = from,
					Trigger = trigger,
				}
			);

			messages.Add(duration, new BlackWidowDiscardTriggerMessage {
				From = from,
				Trigger = trigger,
				TargetCards = cardList,
				IsFromMyPlayer = isMyPlayer,
			});

			this.duration += trigger.Duration;
		}
	}
}
