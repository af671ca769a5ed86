/*
 * Measures elapsed time from TimeEx.RealtimeSinceStartup against a stored BaseTime, and also
 * formats the wall-clock time.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
	public class Timer
	{
		public float BaseTime;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Timer()
		{
			Reset();
		}

		public float Elapsed 
		{ 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return TimeEx.RealtimeSinceStartup - BaseTime; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Reset() { BaseTime = TimeEx.RealtimeSinceStartup; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string NowString()
		{
			var now = System.DateTime.Now;
			// The milliseconds field is padded to four digits, so 9:05:03 and 42 ms gives
			// 09:05:03:0042.
			return 
				string.Format(
					"{0:D2}:{1:D2}:{2:D2}:{3:D4}", 
					now.Hour, 
					now.Minute, 
					now.Second, 
					now.Millisecond);

		}

		/// <summary>
		/// This instance is shared, so a BeginMeasure nested inside another measurement restarts
		/// the outer one too.
		/// </summary>
		public static Timer Instance = new Timer();

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void BeginMeasure()
		{ 
			Instance.Reset();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static float EndMeasure()
		{ 
			return Instance.Elapsed; 
		}
	}
}
