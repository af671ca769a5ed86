/*
 * Times a ranged attack from the data's RangeAttackData and projectile data. The constructor
 * computes the fire, hit and return-end times, and AttackStartTime shifts them. Build queues the
 * attack, projectile and hit messages while adding the same phases to the shot's duration.
 * Whichever ends later, the projectile flight or the return motion, decides the total length.
 */
using System.Linq;
using UnityEngine;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using System;
using ZenviRen.Protocol;
using ZenviRen.Data;
using Melvezo;

namespace ZenviRen.DuelScene
{
	public class RangeCombatShotBase : CombatShotBase
	{
		private float attackStartTime;

		protected ZenviRen.Data.RangeAttack Range;

		protected float OnFireStart;

		private float projectileDuration;

		public string PivotName;

		/// <summary>
		/// Every assignment adds the value onto OnHitStart, OnReturnEnd and OnFireStart instead of
		/// replacing them.
		/// </summary>
		protected float AttackStartTime
		{
			get => attackStartTime;
			set
			{
				attackStartTime = value;

				OnHitStart += attackStartTime;
				OnReturnEnd += attackStartTime;

				OnFireStart += attackStartTime;
			}
		}

		/// <summary>
		/// Timings from the range data: the projectile leaves after the backstep and the fire
		/// delay, and hits when it has flown its duration.
		/// </summary>
		public RangeCombatShotBase(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
			: base(data, attacker, defender)
		{
			Range = data.RangeAttackData;
			projectileDuration = GetProjectileDuration();
			OnFireStart = Range.Backstep.BackstepDuration + GetBeforeFireProjectileDelay();
			OnHitStart = OnFireStart + GetAfterFireProjectileDelay() + projectileDuration;
			// The return end is never earlier than the hit. Take fire at 0.5, no after-fire delay,
			// a projectile of 0.5 and return plus wait of 0.3: OnHitStart and OnReturnEnd are then
			// both 1.0.
			OnReturnEnd = Mathf.Max(OnHitStart, OnFireStart + GetAfterFireProjectileDelay() + Range.Return.ReturnDuration + Range.Return.ReturnWaitDuration);
		}

		public override float Build()
		{
			if (UseStartBlink)
			{
				CreateStartBlinkMessage();
			}

			duration += AttackStartTime;
			CreateRangeAttackMessage(duration);
			duration += Range.Backstep.BackstepDuration;
			{
				duration += GetBeforeFireProjectileDelay();
				// PivotName is read here, so it has to be set before Build is called.
				CreateProjectileMessage(duration, PivotName);
			}
			{
				duration += GetAfterFireProjectileDelay();
				CreateHitMessage(GetHitTiming());
				var returnTime = Range.Return.ReturnDuration + Range.Return.ReturnWaitDuration;
				// Build ends at whichever is later, the return motion or the projectile flight,
				// matching the Max taken for OnReturnEnd.
				duration += Mathf.Max(returnTime, projectileDuration);
			}
			return duration;
		}

		private float GetProjectileDuration()
		{
			var projectileType = Data.ProjectileData.ProjectileType;
			var projectileData = Data.ProjectileData.CurrentProjectileData;

			var result = projectileData.Duration;

			if (projectileType == ProjectileType.Beam)
			{
				// A beam's flight time is its Duration scaled by the Func1Ratio float entry, with
				// 0 passed in as the fallback.
				result *= projectileData.FloatData.GetOrDefault("Func1Ratio", 0);
			}

			return result;
		}

		private float GetBeforeFireProjectileDelay()
		{
			// FireTiming.OnEnd puts FireActionDuration before the projectile leaves; every other
			// timing puts nothing there.
			var fireTiming = Range.Advance.FireTiming;

			if (fireTiming == FireTiming.OnEnd)
			{
				return Range.Advance.FireActionDuration;
			}
			if (fireTiming != FireTiming.OnStart)
			{
				return 0;
			}

			return 0;
		}

		private float GetAfterFireProjectileDelay()
		{
			// This mirrors the method above: only FireTiming.OnStart adds FireActionDuration after
			// the projectile leaves. So each timing counts the fire action at most once.
			var fireTiming = Range.Advance.FireTiming;

			if (fireTiming == FireTiming.OnEnd)
			{
				return 0;
			}
			if (fireTiming != FireTiming.OnStart)
			{
				return 0;
			}

			return Range.Advance.FireActionDuration;
		}
	}
}
