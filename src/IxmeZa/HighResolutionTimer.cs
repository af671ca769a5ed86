/*
 * Measures the seconds elapsed since the last Reset, using Stopwatch ticks.
 */
namespace IxmeZa {
    using System.Runtime.CompilerServices;
    using System.Diagnostics;
    using UnityEngine;

    public class HighResolutionTimer
    {
        private long freq = Stopwatch.Frequency;
        private Stopwatch stopwatch;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Reset()
        {
            stopwatch = Stopwatch.StartNew();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetTime() { return (double)stopwatch.ElapsedTicks / (double)freq; }
    }
}
