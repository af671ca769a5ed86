/*
 * Queues a start effect and a gather-from-own-slot message at the same offset, passing the
 * SetPlayerResourceCount execution along, then extends the shot by the trigger duration.
 */
using UnityEngine;

using ZenviRen.Data;
using ZenviRen.Presentation;
using Melvezo;
using EvtaRel;
using static EvtaRel.Duel.Execution.SetPlayerResourceCount;
using System.Collections.Generic;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
	public class MistyNightGatherResourceTriggerShot : TriggerShotBase
	{
		public MistyNightGatherResourceTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, SetPlayerResourceCount setResource)
		{
			messages.Add(this.duration, new TriggerStartEffect()
			{
				From = from,
				Trigger = trigger,
				WhiteBlinkList = new List<Slot>() { targets[0] }
			});

			messages.Add(this.duration, new GatherResourceFromMySlot
			{
				From = from,
				Trigger = trigger,
				SetPlayerResourceCount = setResource
			});

			this.duration += trigger.Duration;
		}
	}
}
