/*
 * Queues only a shield message for the target slots, carrying the condition ID. It plays no start
 * effect and leaves the shot's duration as it was.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using Melvezo;
using System.Collections.Generic;

namespace ZenviRen.DuelScene
{
	public class DoctorStarngeShieldShot : TriggerShotBase
	{
		public DoctorStarngeShieldShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, int conditionID)
		{
			messages.Add(duration, new DoctorStrangeShieldMessage
			{
				From = from,
				Trigger = trigger,
				Targets = targets,
				ConditionID = conditionID
			}); ;
		}
	}
}
