/*
 * Time helpers: Unity's real-time clock, a seconds counter measured by the system clock from its
 * first read, and a DateTime a given delay from now.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    public static class TimeEx
    {
		public static float RealtimeSinceStartup
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return UnityEngine.Time.realtimeSinceStartup; }
        }

        public static float Time
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The first read fixes the base, so it returns about zero, and later reads count
                // seconds from then. Changes to the system clock shift the result.
                if (!baseDateTimeInitialized)
                {
                    baseDateTime = DateTime.Now;
                    baseDateTimeInitialized = true;
                }

                TimeSpan ts = DateTime.Now - baseDateTime;

                return (float)ts.TotalSeconds;
            }
        }

        static private bool baseDateTimeInitialized = false;
        static private DateTime baseDateTime;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DateTime TimeAfterDelay(float delay)
        {
            // A delay of 1.5 gives the current local time plus 1.5 seconds.
            return DateTime.Now + TimeSpan.FromSeconds(delay);
        }
    }
}
