/*
 * Extension helpers on AnimatorAnimation.IClipInfo. They convert between absolute playback time
 * and a fraction of the clip length, and test the clip's State against each PlayState value.
 */
using UnityEngine;

namespace Melvezo
{
    public static class AnimatorAnimationClipExtMethod
    {
        public static float GetCurrentNormTime(this AnimatorAnimation.IClipInfo info)
        {
            // Normalized time is CurrentTime divided by Length, so a 2-second clip at time 0.5
            // gives 0.25.
            return info.CurrentTime / info.Length;
        }

        public static void SetCurrentNormTime(this AnimatorAnimation.IClipInfo info, float t)
        {
            // Clamping keeps the result inside the clip. With Length 2, t = 1.5 sets CurrentTime
            // to 2 and t = -0.2 sets it to 0.
            t = Mathf.Clamp01(t);
            info.CurrentTime = t * info.Length;
        }

        public static bool IsStopped(this AnimatorAnimation.IClipInfo info)
        {
            return info.State == AnimatorAnimation.PlayState.Stopped;
        }

        public static bool IsPlaying(this AnimatorAnimation.IClipInfo info)
        {
            return info.State == AnimatorAnimation.PlayState.Playing;
        }

        public static bool IsPaused(this AnimatorAnimation.IClipInfo info)
        {
            return info.State == AnimatorAnimation.PlayState.Paused;
        }

        public static bool IsDelaying(this AnimatorAnimation.IClipInfo info)
        {
            return info.State == AnimatorAnimation.PlayState.Delaying;
        }
    }
}
