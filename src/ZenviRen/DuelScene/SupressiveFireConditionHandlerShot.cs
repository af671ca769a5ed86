/*
 * Queues a single condition handler message for the target slots at the current offset, and leaves
 * the shot's duration untouched.
 */
using ZenviRen.Presentation;
using Melvezo;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	public class SupressiveFireConditionHandlerShot : TriggerShotBase
	{
		public SupressiveFireConditionHandlerShot(ZenviRen.Data.TriggerPresentationData trigger, List<Slot> targets) {
			messages.Add(duration, 
				new SupressiveFireConditionHandlerMessage {
					Trigger = trigger,
					Targets = targets,
				}
			);
		}

	}
}
