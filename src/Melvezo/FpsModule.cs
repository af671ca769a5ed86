/*
 * Counts frames on each Update and, once at least one real second has passed since the last
 * measurement, sets Fps to frames divided by the measured interval and restarts the count.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Melvezo
{
    public class FpsModule : Module
	{
        //최근 경과 시간
        public float ElapsedTime;
        //frame 수행횟수
        public int Frames;
        //현재 Fps
        public float Fps;
        public bool FpsChanged;

        /// <summary>
        /// Starts at zero, so the first measurement covers the time since startup.
        /// </summary>
        private float lastMeasureTime;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FpsModule() {
        }

        //Measure fps
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Update()
        {
            Frames++;
            float timeNow = Time.realtimeSinceStartup;

            if (timeNow - lastMeasureTime >= 1f)
            {
              ElapsedTime = timeNow - lastMeasureTime;
              lastMeasureTime = timeNow;
              // For example, 61 frames over 1.02 seconds gives Fps of about 59.8.
              Fps = (float)Frames / ElapsedTime;
              Frames = 0;
              FpsChanged = true;
            }
            else
            {
              // FpsChanged stays true for only the one update that produced a new value.
              FpsChanged = false;
            }
        }
    }
}
