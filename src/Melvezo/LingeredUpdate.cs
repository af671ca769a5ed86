/*
 * Runs a callback once after a delay and measures elapsed time against a chosen clock source.
 * LingeredUpdate fires its action either by adding up the deltas passed to Update(float) or by
 * comparing the clock with the time captured at Reset. Those two paths keep separate state. Clock
 * maps each ClockType to a Unity time value or to wall-clock seconds. TimeTracker derives elapsed
 * time, progress ratios and repeating periods from a base time it reads through Clock.
 */
using System;
using JetBrains.Annotations;
using Sirenix.Utilities;
using UnityEngine;

namespace Melvezo
{
	public class LingeredUpdate
	{
		public Action Action;

		public float Delay;
		public float TimeElapsed;
		public float BaseTime;
		public ClockType ClockType = ClockType.UnityFrameTime;

		public bool Executed;

		public LingeredUpdate()
		{
		}

		/// <summary>
		/// Runs action once, delay seconds after now (see Reset).
		/// </summary>
		public LingeredUpdate(Action action, float delay, ClockType clockType = ClockType.UnityFrameTime)
		{
			Reset(action, delay, clockType);
		}

		public void Reset(Action action, float delay, ClockType clockType = ClockType.UnityFrameTime)
		{
			Action   = action;
			Delay    = delay;
			TimeElapsed = 0f;
			ClockType   = clockType;
			// Only the parameterless Update measures from this moment; Update(float) uses
			// TimeElapsed instead.
			BaseTime    = Clock.Time(clockType);
			Executed    = false;
		}

		/// <summary>
		/// Keeps the current action and clock type and restarts only the countdown.
		/// </summary>
		public void Reset(float delay)
		{
			BaseTime    = Clock.Time(ClockType);
			Executed    = false;
			Delay       = delay;
			TimeElapsed = 0f;
		}

		public void Update(float delta)
		{
			if (Executed)
				return;

			TimeElapsed += delta;

			if (TimeElapsed >= Delay)
			{
				// Set before invoking so that later calls return early, even if the action throws.
				Executed = true;
				Action.Invoke();
			}
		}

		public void Update()
		{
			if (Executed)
				return;

			var currentTime = Clock.Time(ClockType);

			// Example: BaseTime 2.0 and Delay 1.5 fire once the clock reads 3.5.
			if (currentTime - BaseTime >= Delay)
			{
				Executed = true;
				Action.Invoke();
			}
		}
	}

	public struct Clock
	{
		public ClockType Type;

		public Clock(ClockType type = ClockType.UnityFrameTime)
		{
			Type = type;
		}

		public float GetTime()
			=> Time(Type);

		public static float Time(ClockType type)
		{
			switch (type)
			{
			case ClockType.UnityRealtime:
				return TimeEx.RealtimeSinceStartup;
			case ClockType.UnityFrameTime:
				return UnityEngine.Time.time;
			case ClockType.UnityFixedFrameTime:
				return UnityEngine.Time.fixedTime;
			case ClockType.DateTime:
			default:
				// Seconds since the static baseTime was initialized, not since any calendar epoch.
				return (float)(DateTime.Now - baseTime).TotalSeconds;
			}
		}

		private static DateTime baseTime = DateTime.Now;
	}

	public struct TimeTracker
	{
		public Clock Clock;
		public float BaseTime;   // 기준 시간
		public float Interval;   // 경과 시간을 측정할 간격 시간
		public float StartDelay; // 간격의 시작 시간 지연

		public float CurrentTime
			=> Clock.GetTime();

		/// <summary>
		/// Stays 0 until StartDelay has passed; BaseTime 10, StartDelay 2 and clock 13 give 1.
		/// </summary>
		public float ElapsedTime
			=> Mathf.Max(Clock.GetTime() - BaseTime - StartDelay, 0);

		/// <summary>
		/// Not clamped, so values above 1 mean the interval is exceeded.
		/// </summary>
		public float IntervalRate
			=> (ElapsedTime / Interval);

		public float IntervalRate01
			=> Mathf.Clamp01(IntervalRate);

		public float InverseIntervalRate01
			=> 1f - (Mathf.Clamp01(ElapsedTime / Interval));

		public bool IsIntervalOver
			=> ElapsedTime >= Interval;

		public bool IsStarted
			=> ElapsedTime > 0;

		public bool IsPeriodOver
		{
			get
			{
				// Reading this advances BaseTime by one Interval when true, so elapsed 3.2 with
				// Interval 1 yields true on three reads; on a struct copy the advance is lost.
				var retValue = (ElapsedTime >= Interval);
				if (retValue)
					BaseTime += Interval;

				return retValue;
			}
		}

		public static TimeTracker Create(ClockType clockType = ClockType.UnityFrameTime)
		{
			var retValue = new TimeTracker();
			retValue.Clock = new Clock(clockType);

			retValue.StartDelay = 0f;
			retValue.Interval   = 1f;

			retValue.Reset();
			return retValue;
		}

		public static TimeTracker Create(float interval, ClockType clockType = ClockType.UnityFrameTime)
		{
			var retValue = new TimeTracker();
			retValue.Clock = new Clock(clockType);
			retValue.StartDelay = 0f;
			retValue.Interval = interval;
			retValue.Reset();
			return retValue;
		}

		public static TimeTracker Create(float startDelay, float interval, ClockType clockType = ClockType.UnityFrameTime)
		{
			var retValue = new TimeTracker();
			retValue.Clock = new Clock(clockType);
			retValue.StartDelay = startDelay;
			retValue.Interval = interval;
			retValue.Reset();
			return retValue;
		}

		/// <summary>
		/// StartDelay and Interval persist; only the measurement start moves to now.
		/// </summary>
		public void Reset()
		{
			BaseTime = Clock.GetTime();
		}

		public void Reset(float interval)
		{
			BaseTime = Clock.GetTime();
			Interval = interval;
		}

		public void Reset(float startDelay, float interval)
		{
			StartDelay = startDelay;
			Interval = interval;

			BaseTime = Clock.GetTime();
		}
	}
}
