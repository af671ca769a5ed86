/*
 * Looks up easing functions for an Equation value and uses them to estimate when a tween reaches a
 * given value. Select3 and Select4 map each listed Equation to the Melvezo.Easing overload that
 * takes three or four floats. The GetTimeByIteration overloads all end in the Equation overload
 * that takes a float delta. The Ease overloads convert through
 * EasingEnumConverter.DOTweenToEasing, and the int overloads turn a step count into a delta. That
 * final overload samples the four-argument curve from time 0 in delta steps until the distance to
 * the target stops shrinking.
 */
using System;
using System.Runtime.CompilerServices;

using UnityEngine;

using DG.Tweening;

namespace IxmeZa
{
    /// <summary>
    /// Static helpers with no state, so any caller may use them in any order.
    /// </summary>
    internal static class EasingExt
    {
        /// <summary>
        /// The return type selects which overload of each Melvezo.Easing method group is converted:
        /// here, the one with three float parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Func<float, float, float, float> Select3(Melvezo.Easing.Equation eq)
        {
            switch (eq)
            {
                case Melvezo.Easing.Equation.Linear: return Melvezo.Easing.Linear;
                case Melvezo.Easing.Equation.QuadOut: return Melvezo.Easing.QuadOut;
                case Melvezo.Easing.Equation.QuadIn: return Melvezo.Easing.QuadIn;
                case Melvezo.Easing.Equation.QuadInOut: return Melvezo.Easing.QuadInOut;
                case Melvezo.Easing.Equation.QuadOutIn: return Melvezo.Easing.QuadOutIn;
                case Melvezo.Easing.Equation.ExpoOut: return Melvezo.Easing.ExpoOut;
                case Melvezo.Easing.Equation.ExpoIn: return Melvezo.Easing.ExpoIn;
                case Melvezo.Easing.Equation.ExpoInOut: return Melvezo.Easing.ExpoInOut;
                case Melvezo.Easing.Equation.ExpoOutIn: return Melvezo.Easing.ExpoOutIn;
                case Melvezo.Easing.Equation.CubicOut: return Melvezo.Easing.CubicOut;
                case Melvezo.Easing.Equation.CubicIn: return Melvezo.Easing.CubicIn;
                case Melvezo.Easing.Equation.CubicInOut: return Melvezo.Easing.CubicInOut;
                case Melvezo.Easing.Equation.CubicOutIn: return Melvezo.Easing.CubicOutIn;
                case Melvezo.Easing.Equation.QuartOut: return Melvezo.Easing.QuartOut;
                case Melvezo.Easing.Equation.QuartIn: return Melvezo.Easing.QuartIn;
                case Melvezo.Easing.Equation.QuartInOut: return Melvezo.Easing.QuartInOut;
                case Melvezo.Easing.Equation.QuartOutIn: return Melvezo.Easing.QuartOutIn;
                case Melvezo.Easing.Equation.QuintOut: return Melvezo.Easing.QuintOut;
                case Melvezo.Easing.Equation.QuintIn: return Melvezo.Easing.QuintIn;
                case Melvezo.Easing.Equation.QuintInOut: return Melvezo.Easing.QuintInOut;
                case Melvezo.Easing.Equation.QuintOutIn: return Melvezo.Easing.QuintOutIn;
                case Melvezo.Easing.Equation.CircOut: return Melvezo.Easing.CircOut;
                case Melvezo.Easing.Equation.CircIn: return Melvezo.Easing.CircIn;
                case Melvezo.Easing.Equation.CircInOut: return Melvezo.Easing.CircInOut;
                case Melvezo.Easing.Equation.CircOutIn: return Melvezo.Easing.CircOutIn;
                case Melvezo.Easing.Equation.SineOut: return Melvezo.Easing.SineOut;
                case Melvezo.Easing.Equation.SineIn: return Melvezo.Easing.SineIn;
                case Melvezo.Easing.Equation.SineInOut: return Melvezo.Easing.SineInOut;
                case Melvezo.Easing.Equation.SineOutIn: return Melvezo.Easing.SineOutIn;
                case Melvezo.Easing.Equation.ElasticOut: return Melvezo.Easing.ElasticOut;
                case Melvezo.Easing.Equation.ElasticIn: return Melvezo.Easing.ElasticIn;
                case Melvezo.Easing.Equation.ElasticInOut: return Melvezo.Easing.ElasticInOut;
                case Melvezo.Easing.Equation.ElasticOutIn: return Melvezo.Easing.ElasticOutIn;
                case Melvezo.Easing.Equation.BounceOut: return Melvezo.Easing.BounceOut;
                case Melvezo.Easing.Equation.BounceIn: return Melvezo.Easing.BounceIn;
                case Melvezo.Easing.Equation.BounceInOut: return Melvezo.Easing.BounceInOut;
                case Melvezo.Easing.Equation.BounceOutIn: return Melvezo.Easing.BounceOutIn;
                case Melvezo.Easing.Equation.BackOut: return Melvezo.Easing.BackOut;
                case Melvezo.Easing.Equation.BackIn: return Melvezo.Easing.BackIn;
                case Melvezo.Easing.Equation.BackInOut: return Melvezo.Easing.BackInOut;
                case Melvezo.Easing.Equation.BackOutIn: return Melvezo.Easing.BackOutIn;
                // Any Equation value not listed above throws instead of falling back to a default
                // curve.
                default: throw new Exception("Unreachable");
            }
        }

        /// <summary>
        /// Same mapping as Select3, but the return type makes each method group pick its overload
        /// with four float parameters, which GetTimeByIteration evaluates.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Func<float, float, float, float, float> Select4(Melvezo.Easing.Equation eq)
        {
            switch (eq)
            {
                case Melvezo.Easing.Equation.Linear: return Melvezo.Easing.Linear;
                case Melvezo.Easing.Equation.QuadOut: return Melvezo.Easing.QuadOut;
                case Melvezo.Easing.Equation.QuadIn: return Melvezo.Easing.QuadIn;
                case Melvezo.Easing.Equation.QuadInOut: return Melvezo.Easing.QuadInOut;
                case Melvezo.Easing.Equation.QuadOutIn: return Melvezo.Easing.QuadOutIn;
                case Melvezo.Easing.Equation.ExpoOut: return Melvezo.Easing.ExpoOut;
                case Melvezo.Easing.Equation.ExpoIn: return Melvezo.Easing.ExpoIn;
                case Melvezo.Easing.Equation.ExpoInOut: return Melvezo.Easing.ExpoInOut;
                case Melvezo.Easing.Equation.ExpoOutIn: return Melvezo.Easing.ExpoOutIn;
                case Melvezo.Easing.Equation.CubicOut: return Melvezo.Easing.CubicOut;
                case Melvezo.Easing.Equation.CubicIn: return Melvezo.Easing.CubicIn;
                case Melvezo.Easing.Equation.CubicInOut: return Melvezo.Easing.CubicInOut;
                case Melvezo.Easing.Equation.CubicOutIn: return Melvezo.Easing.CubicOutIn;
                case Melvezo.Easing.Equation.QuartOut: return Melvezo.Easing.QuartOut;
                case Melvezo.Easing.Equation.QuartIn: return Melvezo.Easing.QuartIn;
                case Melvezo.Easing.Equation.QuartInOut: return Melvezo.Easing.QuartInOut;
                case Melvezo.Easing.Equation.QuartOutIn: return Melvezo.Easing.QuartOutIn;
                case Melvezo.Easing.Equation.QuintOut: return Melvezo.Easing.QuintOut;
                case Melvezo.Easing.Equation.QuintIn: return Melvezo.Easing.QuintIn;
                case Melvezo.Easing.Equation.QuintInOut: return Melvezo.Easing.QuintInOut;
                case Melvezo.Easing.Equation.QuintOutIn: return Melvezo.Easing.QuintOutIn;
                case Melvezo.Easing.Equation.CircOut: return Melvezo.Easing.CircOut;
                case Melvezo.Easing.Equation.CircIn: return Melvezo.Easing.CircIn;
                case Melvezo.Easing.Equation.CircInOut: return Melvezo.Easing.CircInOut;
                case Melvezo.Easing.Equation.CircOutIn: return Melvezo.Easing.CircOutIn;
                case Melvezo.Easing.Equation.SineOut: return Melvezo.Easing.SineOut;
                case Melvezo.Easing.Equation.SineIn: return Melvezo.Easing.SineIn;
                case Melvezo.Easing.Equation.SineInOut: return Melvezo.Easing.SineInOut;
                case Melvezo.Easing.Equation.SineOutIn: return Melvezo.Easing.SineOutIn;
                case Melvezo.Easing.Equation.ElasticOut: return Melvezo.Easing.ElasticOut;
                case Melvezo.Easing.Equation.ElasticIn: return Melvezo.Easing.ElasticIn;
                case Melvezo.Easing.Equation.ElasticInOut: return Melvezo.Easing.ElasticInOut;
                case Melvezo.Easing.Equation.ElasticOutIn: return Melvezo.Easing.ElasticOutIn;
                case Melvezo.Easing.Equation.BounceOut: return Melvezo.Easing.BounceOut;
                case Melvezo.Easing.Equation.BounceIn: return Melvezo.Easing.BounceIn;
                case Melvezo.Easing.Equation.BounceInOut: return Melvezo.Easing.BounceInOut;
                case Melvezo.Easing.Equation.BounceOutIn: return Melvezo.Easing.BounceOutIn;
                case Melvezo.Easing.Equation.BackOut: return Melvezo.Easing.BackOut;
                case Melvezo.Easing.Equation.BackIn: return Melvezo.Easing.BackIn;
                case Melvezo.Easing.Equation.BackInOut: return Melvezo.Easing.BackInOut;
                case Melvezo.Easing.Equation.BackOutIn: return Melvezo.Easing.BackOutIn;
                default: throw new Exception("Unreachable");
            }
        }

        /// <summary>
        /// The sampling interval is duration divided by step, so duration 2 and step 100 give a
        /// delta of 0.02.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float GetTimeByIteration(Ease ease, float start, float end, float duration, float target, int step)
        {
            // The argument here is a float, so this call resolves to the Ease overload with a
            // float delta, not back to this one.
            return GetTimeByIteration(ease, start, end, duration, target, duration / step);
        }

        /// <summary>
        /// Same step-to-delta conversion as the Ease version, without any enum conversion.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float GetTimeByIteration(Melvezo.Easing.Equation ease, float start, float end, float duration, float target, int step)
        {
            return GetTimeByIteration(ease, start, end, duration, target, duration / step);
        }

        /// <summary>
        /// These overloads differ only in the type of the last argument: an int such as 100 means a
        /// step count, and a float such as 0.01f means a time interval.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float GetTimeByIteration(Ease ease, float start, float end, float duration, float target, float delta = 0.01f)
        {
            // Converts the DOTween Ease to a Melvezo Equation so that only the Equation overload
            // does the sampling.
            return GetTimeByIteration(EasingEnumConverter.DOTweenToEasing(ease), start, end, duration, target, delta);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float GetTimeByIteration(Melvezo.Easing.Equation ease, float start, float end, float duration, float target, float delta = 0.01f)
        {
            // Throws before any sampling if the Equation has no case in Select4.
            var f = Select4(ease);

            // Starting at MaxValue means the first sample can never stop the loop, so the earliest
            // result is the second sample time.
            float minDist = float.MaxValue;

            // Samples only times below duration, so the curve is never evaluated at exactly t =
            // duration. Float accumulation of delta can shift the later sample times slightly.
            for (float c = 0; c < duration; c += delta)
            {
                // The arguments are passed as (time, start, end, duration), in the order the
                // four-argument Melvezo.Easing overloads take them.
                var value = f(c, start, end, duration);
                var dist = Mathf.Abs(value - target);

                // Stops at the first sample whose distance is strictly greater than the one
                // before. With distances 3, 1, 0.5, 0.8 it returns the time of the 0.8 sample, one
                // delta past the closest. Equal distances keep the search going. On curves that
                // turn back, such as Elastic, Bounce or Back, this can stop at the first local
                // minimum.
                if (minDist < dist)
                    return c;

                // Only the previous sample's distance is compared, so this holds the latest
                // distance rather than a running minimum.
                minDist = dist;
            }

            // Reached when the distance never rises before duration. For a monotone curve, that
            // happens when the target lies at or beyond the end value.
            throw new Exception("Target이 start와 end 사이에 있지 않습니다");
        }
    }
}
