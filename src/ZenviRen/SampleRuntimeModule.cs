/*
 * Creates a TimeTracker with period argument 3 on the Unity frame-time clock. Update polls its
 * IsPeriodOver flag each frame and takes no action.
 */
using System.Runtime.CompilerServices;
using Melvezo;
using UnityEngine;

namespace ZenviRen
{
	public class SampleRuntimeModule : Module
	{
		private TimeTracker tracker = TimeTracker.Create(3f, ClockType.UnityFrameTime);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnRegistered()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Update()
		{
			if (this.tracker.IsPeriodOver)
			{
			}
		}
	}
}
