/*
 * Builds a missile shot whose length is computed from timing entries. The start effect plays at
 * the current offset, and the missile message follows after AttackStartTime.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using Melvezo;
using DG.Tweening;


namespace ZenviRen.DuelScene
{
	public class SmartMissileTriggerShot_Remake : TriggerShotBase
	{
		public SmartMissileTriggerShot_Remake(TriggerPresentationData trigger, List<Slot> targets)
		{
			var projectileData = trigger.ProjectileData.GetData(ProjectileType.Missile);
			var trigTiming = trigger.TriggerTiming;

			messages.Add(
				duration,
				new TriggerStartEffect
				{
					Trigger = trigger,
					HitBlinkList = targets
				});

			duration += trigTiming["AttackStartTime"];
			messages.Add(
				duration,
				new SmartMissileTriggerMessage_Remake
				{
					Trigger = trigger,
					Targets = targets,
				});

			duration += trigTiming["AfterHitDelay"];
			// Flight time plus one delay per missile: for example, a projectile duration of 1.0,
			// an EachMissileDelay of 0.1 and 3 missiles add 1.3.
			duration += projectileData.Duration + trigTiming["EachMissileDelay"] * trigTiming["MissileCount"];
		}
	}
}
