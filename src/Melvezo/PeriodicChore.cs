/*
 * Starts a chore that loops forever, waiting period seconds through WaitFor.Seconds before each
 * call to action, so the first call happens only after one full period.
 */
using System.Runtime.CompilerServices;
using System;
using System.Collections;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Melvezo {
	public class PeriodicChore {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Chore Execute(float period, Action action) {
			return Chore.Execute(() => PeriodicChore.PeriodicExecute(period, action));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static IEnumerator PeriodicExecute(float period, Action action) {
			while (true) {
				yield return WaitFor.Seconds(period);
				action();
			}
		}
	}
}
