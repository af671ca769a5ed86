/*
 * Runs an Action at a fixed Period, in two modes: Update(delta) uses time the caller supplies, and
 * Update() reads Clock for ClockType. Reset sets all the state and should come before either mode.
 */
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public class PeriodicUpdate
	{
		public System.Action Action;

		public float Period;
		public float TimeElapsed;
		public ClockType ClockType = ClockType.UnityFrameTime;
		public float BaseTime;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public PeriodicUpdate()
		{}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Reset(System.Action action, float period, ClockType clockType = ClockType.UnityFrameTime)
		{
			Action = action;
			Period = period;
			TimeElapsed = 0.0f;
			this.ClockType = clockType;
			BaseTime = Clock.Time(clockType);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Update(float delta)
		{
			TimeElapsed += delta;
			// Catches up: period 1, elapsed 0.4 and delta 1.8 give 2.2, so it fires twice and
			// keeps 0.2.
			while (TimeElapsed >= Period)
			{
				TimeElapsed -= Period;

				Action();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Update()
		{
			float now = Clock.Time(ClockType);
			if (now - BaseTime >= Period)
			{
				// Restarting from now drops any overshoot, so this mode fires at most once per
				// call.
				BaseTime = now; 
				Action();
			}

		}
	}
}
