using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using EvtaRel;
using DG.Tweening;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	/// <summary>
	/// Message type carrying the trigger for this step.
	/// </summary>
	public class NightmareSetLeaderHpHalfTriggerMessage : PresentationMessageBase
	{
        public Leader From;
        public Leader Target;

		public TriggerPresentationData Trigger;
	}
	
	public class NightmareSetLeaderHpHalfTriggerShot : TriggerShotBase
	{
		/// <summary>
		/// The halving goes from the enemy leader to the target leader and lasts the trigger's time.
		/// </summary>
		public NightmareSetLeaderHpHalfTriggerShot(TriggerPresentationData trigger, Leader enemyLeader, Leader targetLeader) : base(trigger)
		{
			messages.Add(duration, new NightmareSetLeaderHpHalfTriggerMessage { Trigger = trigger, From = enemyLeader, Target = targetLeader });
			duration += trigger.Duration;
		}
	}
}
