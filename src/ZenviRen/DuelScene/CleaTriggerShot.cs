/*
 * Queues a start effect and the Clea message, each carrying source and targets, at the current
 * offset.
 */
using System.Collections.Generic;
using ZenviRen.Presentation;
using UnityEngine;
using ZenviRen.Data;
using Melvezo;

namespace ZenviRen.DuelScene
{
	public class CleaTriggerShot : TriggerShotBase
	{
		public CleaTriggerShot(TriggerPresentationData trigger,Slot from, List<Slot> targets) :
			base(trigger)
		{
			messages.Add(duration, new TriggerStartEffect
			{
				From = from,
				EffectBlinkList = targets,
				Trigger = trigger
			});
			messages.Add(duration, new CleaTriggerMessage
			{
				From = from,
				Targets = targets,
				Trigger = trigger
			});
			// Length is a fixed three seconds, not read from the trigger's timing.
			duration += 3;
		}
	}
}
