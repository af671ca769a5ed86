/*
 * Easing functions built around one private In curve per family: Out, InOut and OutIn wrap that
 * curve, so editing a family's helper changes all four of its variants and every overload built on
 * them. Select returns the one-argument function for an Equation, for callers that choose a curve
 * at run time. The three- and four-argument overloads add nothing to the shape: they call the
 * one-argument curve and lerp, the four-argument form after dividing time by duration. Arguments
 * are never clamped, so values outside 0..1 extrapolate through each formula.
 */
using System;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    /// <summary>
    /// Easing curves. The one-argument form maps t in 0..1 to 0..1; the three-argument form eases from
    /// start to end with t in 0..1; the four-argument form does the same over time 0..duration.
    /// InOut is the In curve then the Out curve, OutIn the other way round.
    /// </summary>
    public static class Easing
    {
        /// <summary>
        /// Values are grouped by family after Linear, each family as Out, In, InOut, OutIn, and
        /// Select has one case for each value.
        /// </summary>
        public enum Equation
        {
            Linear,
            QuadOut,
            QuadIn,
            QuadInOut,
            QuadOutIn,
            ExpoOut,
            ExpoIn,
            ExpoInOut,
            ExpoOutIn,
            CubicOut,
            CubicIn,
            CubicInOut,
            CubicOutIn,
            QuartOut,
            QuartIn,
            QuartInOut,
            QuartOutIn,
            QuintOut,
            QuintIn,
            QuintInOut,
            QuintOutIn,
            CircOut,
            CircIn,
            CircInOut,
            CircOutIn,
            SineOut,
            SineIn,
            SineInOut,
            SineOutIn,
            ElasticOut,
            ElasticIn,
            ElasticInOut,
            ElasticOutIn,
            BounceOut,
            BounceIn,
            BounceInOut,
            BounceOutIn,
            BackOut,
            BackIn,
            BackInOut,
            BackOutIn,
        }

        /// <summary>
        /// Back's overshoot amount s; with it BackIn dips to about −0.1 near t ≈ 0.42 before rising
        /// to 1, since the minimum of t²((s+1)t − s) lies at t = 2s / (3(s+1)).
        /// </summary>
        const float BackOvershoot = 1.70158f;

        /// <summary>
        /// The one-argument curve of the equation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Func<float, float> Select(Equation equation)
        {
            // A value outside the enum falls to the default case and gets Linear instead of an
            // error.
            switch (equation)
            {
                case Equation.Linear: return Linear;
                case Equation.QuadOut: return QuadOut;
                case Equation.QuadIn: return QuadIn;
                case Equation.QuadInOut: return QuadInOut;
                case Equation.QuadOutIn: return QuadOutIn;
                case Equation.ExpoOut: return ExpoOut;
                case Equation.ExpoIn: return ExpoIn;
                case Equation.ExpoInOut: return ExpoInOut;
                case Equation.ExpoOutIn: return ExpoOutIn;
                case Equation.CubicOut: return CubicOut;
                case Equation.CubicIn: return CubicIn;
                case Equation.CubicInOut: return CubicInOut;
                case Equation.CubicOutIn: return CubicOutIn;
                case Equation.QuartOut: return QuartOut;
                case Equation.QuartIn: return QuartIn;
                case Equation.QuartInOut: return QuartInOut;
                case Equation.QuartOutIn: return QuartOutIn;
                case Equation.QuintOut: return QuintOut;
                case Equation.QuintIn: return QuintIn;
                case Equation.QuintInOut: return QuintInOut;
                case Equation.QuintOutIn: return QuintOutIn;
                case Equation.CircOut: return CircOut;
                case Equation.CircIn: return CircIn;
                case Equation.CircInOut: return CircInOut;
                case Equation.CircOutIn: return CircOutIn;
                case Equation.SineOut: return SineOut;
                case Equation.SineIn: return SineIn;
                case Equation.SineInOut: return SineInOut;
                case Equation.SineOutIn: return SineOutIn;
                case Equation.ElasticOut: return ElasticOut;
                case Equation.ElasticIn: return ElasticIn;
                case Equation.ElasticInOut: return ElasticInOut;
                case Equation.ElasticOutIn: return ElasticOutIn;
                case Equation.BounceOut: return BounceOut;
                case Equation.BounceIn: return BounceIn;
                case Equation.BounceInOut: return BounceInOut;
                case Equation.BounceOutIn: return BounceOutIn;
                case Equation.BackOut: return BackOut;
                case Equation.BackIn: return BackIn;
                case Equation.BackInOut: return BackInOut;
                case Equation.BackOutIn: return BackOutIn;
                default: return Linear;
            }
        }

        // The In curve of each family; the others are made from it.
        static float QuadCurve(float t) => t * t;
        /// <summary>
        /// The guard makes t = 0 give exactly 0, where the formula alone gives 2^−10 ≈ 0.00098; at
        /// t = 1 it gives 1. Through Out this also makes ExpoOut(1) exactly 1.
        /// </summary>
        static float ExpoCurve(float t) => t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
        static float CubicCurve(float t) => t * t * t;
        static float QuartCurve(float t) => t * t * t * t;
        static float QuintCurve(float t) => t * t * t * t * t;
        /// <summary>
        /// Math.Max keeps the square root real when |t| &gt; 1, and there the curve is 1. Example:
        /// t = 0.5 gives 1 − √0.75 ≈ 0.134.
        /// </summary>
        static float CircCurve(float t) => 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
        /// <summary>
        /// A quarter cosine wave: t = 0.5 gives 1 − cos(π/4) ≈ 0.293, and t = 1 gives 1.
        /// </summary>
        static float SineCurve(float t) => 1f - (float)Math.Cos(t * Math.PI / 2);
        /// <summary>
        /// Endpoints and any t outside 0..1 are returned unchanged. Inside, a 2^(10(t−1)) envelope
        /// scales a sine of period 0.3; the phase 1.075 puts t = 1 a quarter period (0.075) before
        /// it, where the sine is −1, so the curve meets 1 there, after swinging below 0 on the way.
        /// </summary>
        static float ElasticCurve(float t) => t <= 0f || t >= 1f ? t : -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1.075f) * 2 * Math.PI / 0.3f));
        /// <summary>
        /// Bounce is defined from its Out shape: In is its mirror, so BounceOut(t) = 1 − BounceIn(1
        /// − t) comes back to BounceOutCurve(t).
        /// </summary>
        static float BounceCurve(float t) => 1f - BounceOutCurve(1f - t);
        /// <summary>
        /// Ends at 1 for t = 1 because (s+1) − s = 1.
        /// </summary>
        static float BackCurve(float t) => t * t * ((BackOvershoot + 1) * t - BackOvershoot);

        /// <summary>
        /// Four parabolas sharing the factor 7.5625 = 2.75²; after the first, their low points are
        /// 0.75, 0.9375 and 0.984375 (1 − 1/4, 1 − 1/16, 1 − 1/64). Each touches 1 at its segment
        /// boundaries: at t = 1/2.75 the first gives 7.5625 / 2.75² = 1, and at t = 1 the last
        /// gives 7.5625 · (0.125/2.75)² + 0.984375 = 0.015625 + 0.984375 = 1.
        /// </summary>
        static float BounceOutCurve(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            // The last segment covers every t from 2.5/2.75 on, including t > 1, where the value
            // keeps growing past 1.
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }

        /// <summary>
        /// Mirrors the In curve through the point (0.5, 0.5): QuadOut(0.5) = 1 − 0.5² = 0.75, a
        /// fast start and a slow end.
        /// </summary>
        static float Out(Func<float, float> curve, float t) => 1f - curve(1f - t);
        /// <summary>
        /// The first half plays the In curve on doubled t and halves it, the second half plays it
        /// mirrored; both reach 0.5 at t = 0.5 when curve(1) = 1. QuadInOut(0.25) = 0.25/2 = 0.125,
        /// QuadInOut(0.75) = 1 − 0.125 = 0.875.
        /// </summary>
        static float InOut(Func<float, float> curve, float t) => t < 0.5f ? curve(t * 2) / 2 : 1f - curve(2 - t * 2) / 2;
        /// <summary>
        /// The first half is the Out curve squeezed into 0..0.5, the second half the In curve
        /// raised by 0.5; they join at 0.5 when curve(0) = 0. QuadOutIn(0.25) = 0.75/2 = 0.375,
        /// QuadOutIn(0.75) = 0.5 + 0.25/2 = 0.625.
        /// </summary>
        static float OutIn(Func<float, float> curve, float t) => t < 0.5f ? Out(curve, t * 2) / 2 : 0.5f + curve(t * 2 - 1) / 2;

        /// <summary>
        /// Linear is the identity, so Select's default returns t unchanged and Linear(t, start,
        /// end) is a plain lerp.
        /// </summary>
        public static float Linear(float t) => t;
        public static float QuadIn(float t) => QuadCurve(t);
        public static float QuadOut(float t) => Out(QuadCurve, t);
        public static float QuadInOut(float t) => InOut(QuadCurve, t);
        public static float QuadOutIn(float t) => OutIn(QuadCurve, t);
        public static float ExpoIn(float t) => ExpoCurve(t);
        public static float ExpoOut(float t) => Out(ExpoCurve, t);
        public static float ExpoInOut(float t) => InOut(ExpoCurve, t);
        public static float ExpoOutIn(float t) => OutIn(ExpoCurve, t);
        public static float CubicIn(float t) => CubicCurve(t);
        public static float CubicOut(float t) => Out(CubicCurve, t);
        public static float CubicInOut(float t) => InOut(CubicCurve, t);
        public static float CubicOutIn(float t) => OutIn(CubicCurve, t);
        public static float QuartIn(float t) => QuartCurve(t);
        public static float QuartOut(float t) => Out(QuartCurve, t);
        public static float QuartInOut(float t) => InOut(QuartCurve, t);
        public static float QuartOutIn(float t) => OutIn(QuartCurve, t);
        public static float QuintIn(float t) => QuintCurve(t);
        public static float QuintOut(float t) => Out(QuintCurve, t);
        public static float QuintInOut(float t) => InOut(QuintCurve, t);
        public static float QuintOutIn(float t) => OutIn(QuintCurve, t);
        public static float CircIn(float t) => CircCurve(t);
        public static float CircOut(float t) => Out(CircCurve, t);
        public static float CircInOut(float t) => InOut(CircCurve, t);
        public static float CircOutIn(float t) => OutIn(CircCurve, t);
        public static float SineIn(float t) => SineCurve(t);
        public static float SineOut(float t) => Out(SineCurve, t);
        public static float SineInOut(float t) => InOut(SineCurve, t);
        public static float SineOutIn(float t) => OutIn(SineCurve, t);
        /// <summary>
        /// ElasticIn goes below 0 before reaching 1 (t = 0.9 gives −(0.5 · 0.5) = −0.25), and
        /// ElasticOut rises above 1 by the mirror: ElasticOut(0.1) = 1 − ElasticCurve(0.9) = 1.25.
        /// </summary>
        public static float ElasticIn(float t) => ElasticCurve(t);
        public static float ElasticOut(float t) => Out(ElasticCurve, t);
        public static float ElasticInOut(float t) => InOut(ElasticCurve, t);
        public static float ElasticOutIn(float t) => OutIn(ElasticCurve, t);
        /// <summary>
        /// BounceIn(0.5) = 1 − BounceOutCurve(0.5) = 1 − (7.5625 · (0.5 − 1.5/2.75)² + 0.75) = 1 −
        /// 0.765625 = 0.234375.
        /// </summary>
        public static float BounceIn(float t) => BounceCurve(t);
        public static float BounceOut(float t) => Out(BounceCurve, t);
        public static float BounceInOut(float t) => InOut(BounceCurve, t);
        public static float BounceOutIn(float t) => OutIn(BounceCurve, t);
        /// <summary>
        /// Back leaves 0..1 as well: BackOut overshoots to about 1.1 near t ≈ 0.58, the mirror of
        /// BackIn's dip.
        /// </summary>
        public static float BackIn(float t) => BackCurve(t);
        public static float BackOut(float t) => Out(BackCurve, t);
        public static float BackInOut(float t) => InOut(BackCurve, t);
        public static float BackOutIn(float t) => OutIn(BackCurve, t);

        /// <summary>
        /// Three-argument forms scale the eased value onto start..end, and start may exceed end for
        /// a falling value. QuadIn(0.5, 10, 20) = 10 + 10 · 0.25 = 12.5.
        /// </summary>
        public static float Linear(float t, float start, float end) => start + (end - start) * Linear(t);
        public static float QuadOut(float t, float start, float end) => start + (end - start) * QuadOut(t);
        public static float QuadIn(float t, float start, float end) => start + (end - start) * QuadIn(t);
        public static float QuadInOut(float t, float start, float end) => start + (end - start) * QuadInOut(t);
        public static float QuadOutIn(float t, float start, float end) => start + (end - start) * QuadOutIn(t);
        public static float ExpoOut(float t, float start, float end) => start + (end - start) * ExpoOut(t);
        public static float ExpoIn(float t, float start, float end) => start + (end - start) * ExpoIn(t);
        public static float ExpoInOut(float t, float start, float end) => start + (end - start) * ExpoInOut(t);
        public static float ExpoOutIn(float t, float start, float end) => start + (end - start) * ExpoOutIn(t);
        public static float CubicOut(float t, float start, float end) => start + (end - start) * CubicOut(t);
        public static float CubicIn(float t, float start, float end) => start + (end - start) * CubicIn(t);
        public static float CubicInOut(float t, float start, float end) => start + (end - start) * CubicInOut(t);
        public static float CubicOutIn(float t, float start, float end) => start + (end - start) * CubicOutIn(t);
        public static float QuartOut(float t, float start, float end) => start + (end - start) * QuartOut(t);
        public static float QuartIn(float t, float start, float end) => start + (end - start) * QuartIn(t);
        public static float QuartInOut(float t, float start, float end) => start + (end - start) * QuartInOut(t);
        public static float QuartOutIn(float t, float start, float end) => start + (end - start) * QuartOutIn(t);
        public static float QuintOut(float t, float start, float end) => start + (end - start) * QuintOut(t);
        public static float QuintIn(float t, float start, float end) => start + (end - start) * QuintIn(t);
        public static float QuintInOut(float t, float start, float end) => start + (end - start) * QuintInOut(t);
        public static float QuintOutIn(float t, float start, float end) => start + (end - start) * QuintOutIn(t);
        public static float CircOut(float t, float start, float end) => start + (end - start) * CircOut(t);
        public static float CircIn(float t, float start, float end) => start + (end - start) * CircIn(t);
        public static float CircInOut(float t, float start, float end) => start + (end - start) * CircInOut(t);
        public static float CircOutIn(float t, float start, float end) => start + (end - start) * CircOutIn(t);
        public static float SineOut(float t, float start, float end) => start + (end - start) * SineOut(t);
        public static float SineIn(float t, float start, float end) => start + (end - start) * SineIn(t);
        public static float SineInOut(float t, float start, float end) => start + (end - start) * SineInOut(t);
        public static float SineOutIn(float t, float start, float end) => start + (end - start) * SineOutIn(t);
        /// <summary>
        /// Curves that leave 0..1 leave start..end too: ElasticOut(0.1, 0, 10) ≈ 12.5, past end.
        /// </summary>
        public static float ElasticOut(float t, float start, float end) => start + (end - start) * ElasticOut(t);
        public static float ElasticIn(float t, float start, float end) => start + (end - start) * ElasticIn(t);
        public static float ElasticInOut(float t, float start, float end) => start + (end - start) * ElasticInOut(t);
        public static float ElasticOutIn(float t, float start, float end) => start + (end - start) * ElasticOutIn(t);
        public static float BounceOut(float t, float start, float end) => start + (end - start) * BounceOut(t);
        public static float BounceIn(float t, float start, float end) => start + (end - start) * BounceIn(t);
        public static float BounceInOut(float t, float start, float end) => start + (end - start) * BounceInOut(t);
        public static float BounceOutIn(float t, float start, float end) => start + (end - start) * BounceOutIn(t);
        public static float BackOut(float t, float start, float end) => start + (end - start) * BackOut(t);
        /// <summary>
        /// BackIn(t, 0, 100) goes to about −10 before ending at 100.
        /// </summary>
        public static float BackIn(float t, float start, float end) => start + (end - start) * BackIn(t);
        public static float BackInOut(float t, float start, float end) => start + (end - start) * BackInOut(t);
        public static float BackOutIn(float t, float start, float end) => start + (end - start) * BackOutIn(t);

        /// <summary>
        /// Four-argument forms divide time by duration first; a duration of 0 or less counts as
        /// finished and uses t = 1, which gives the end value and avoids a division by zero.
        /// </summary>
        public static float Linear(float time, float start, float end, float duration) => start + (end - start) * Linear(duration <= 0f ? 1f : time / duration);
        public static float QuadOut(float time, float start, float end, float duration) => start + (end - start) * QuadOut(duration <= 0f ? 1f : time / duration);
        /// <summary>
        /// Time past duration is not held at end: QuadIn(3, 0, 10, 2) uses t = 1.5 and gives 22.5.
        /// </summary>
        public static float QuadIn(float time, float start, float end, float duration) => start + (end - start) * QuadIn(duration <= 0f ? 1f : time / duration);
        public static float QuadInOut(float time, float start, float end, float duration) => start + (end - start) * QuadInOut(duration <= 0f ? 1f : time / duration);
        public static float QuadOutIn(float time, float start, float end, float duration) => start + (end - start) * QuadOutIn(duration <= 0f ? 1f : time / duration);
        public static float ExpoOut(float time, float start, float end, float duration) => start + (end - start) * ExpoOut(duration <= 0f ? 1f : time / duration);
        public static float ExpoIn(float time, float start, float end, float duration) => start + (end - start) * ExpoIn(duration <= 0f ? 1f : time / duration);
        public static float ExpoInOut(float time, float start, float end, float duration) => start + (end - start) * ExpoInOut(duration <= 0f ? 1f : time / duration);
        public static float ExpoOutIn(float time, float start, float end, float duration) => start + (end - start) * ExpoOutIn(duration <= 0f ? 1f : time / duration);
        /// <summary>
        /// CubicOut(1, 0, 100, 2): t = 0.5, CubicOut(0.5) = 1 − 0.125 = 0.875, so the result is
        /// 87.5.
        /// </summary>
        public static float CubicOut(float time, float start, float end, float duration) => start + (end - start) * CubicOut(duration <= 0f ? 1f : time / duration);
        public static float CubicIn(float time, float start, float end, float duration) => start + (end - start) * CubicIn(duration <= 0f ? 1f : time / duration);
        public static float CubicInOut(float time, float start, float end, float duration) => start + (end - start) * CubicInOut(duration <= 0f ? 1f : time / duration);
        public static float CubicOutIn(float time, float start, float end, float duration) => start + (end - start) * CubicOutIn(duration <= 0f ? 1f : time / duration);
        public static float QuartOut(float time, float start, float end, float duration) => start + (end - start) * QuartOut(duration <= 0f ? 1f : time / duration);
        public static float QuartIn(float time, float start, float end, float duration) => start + (end - start) * QuartIn(duration <= 0f ? 1f : time / duration);
        public static float QuartInOut(float time, float start, float end, float duration) => start + (end - start) * QuartInOut(duration <= 0f ? 1f : time / duration);
        public static float QuartOutIn(float time, float start, float end, float duration) => start + (end - start) * QuartOutIn(duration <= 0f ? 1f : time / duration);
        public static float QuintOut(float time, float start, float end, float duration) => start + (end - start) * QuintOut(duration <= 0f ? 1f : time / duration);
        public static float QuintIn(float time, float start, float end, float duration) => start + (end - start) * QuintIn(duration <= 0f ? 1f : time / duration);
        public static float QuintInOut(float time, float start, float end, float duration) => start + (end - start) * QuintInOut(duration <= 0f ? 1f : time / duration);
        public static float QuintOutIn(float time, float start, float end, float duration) => start + (end - start) * QuintOutIn(duration <= 0f ? 1f : time / duration);
        public static float CircOut(float time, float start, float end, float duration) => start + (end - start) * CircOut(duration <= 0f ? 1f : time / duration);
        public static float CircIn(float time, float start, float end, float duration) => start + (end - start) * CircIn(duration <= 0f ? 1f : time / duration);
        public static float CircInOut(float time, float start, float end, float duration) => start + (end - start) * CircInOut(duration <= 0f ? 1f : time / duration);
        public static float CircOutIn(float time, float start, float end, float duration) => start + (end - start) * CircOutIn(duration <= 0f ? 1f : time / duration);
        public static float SineOut(float time, float start, float end, float duration) => start + (end - start) * SineOut(duration <= 0f ? 1f : time / duration);
        public static float SineIn(float time, float start, float end, float duration) => start + (end - start) * SineIn(duration <= 0f ? 1f : time / duration);
        public static float SineInOut(float time, float start, float end, float duration) => start + (end - start) * SineInOut(duration <= 0f ? 1f : time / duration);
        public static float SineOutIn(float time, float start, float end, float duration) => start + (end - start) * SineOutIn(duration <= 0f ? 1f : time / duration);
        /// <summary>
        /// With duration ≤ 0, ElasticOut gives end exactly, since ElasticCurve returns 0 for t = 0
        /// and 1 − 0 = 1.
        /// </summary>
        public static float ElasticOut(float time, float start, float end, float duration) => start + (end - start) * ElasticOut(duration <= 0f ? 1f : time / duration);
        public static float ElasticIn(float time, float start, float end, float duration) => start + (end - start) * ElasticIn(duration <= 0f ? 1f : time / duration);
        public static float ElasticInOut(float time, float start, float end, float duration) => start + (end - start) * ElasticInOut(duration <= 0f ? 1f : time / duration);
        public static float ElasticOutIn(float time, float start, float end, float duration) => start + (end - start) * ElasticOutIn(duration <= 0f ? 1f : time / duration);
        public static float BounceOut(float time, float start, float end, float duration) => start + (end - start) * BounceOut(duration <= 0f ? 1f : time / duration);
        public static float BounceIn(float time, float start, float end, float duration) => start + (end - start) * BounceIn(duration <= 0f ? 1f : time / duration);
        /// <summary>
        /// BounceInOut(1, 0, 8, 4): t = 0.25, InOut gives BounceCurve(0.5)/2 = 0.234375/2 =
        /// 0.1171875, so the result is 0.9375.
        /// </summary>
        public static float BounceInOut(float time, float start, float end, float duration) => start + (end - start) * BounceInOut(duration <= 0f ? 1f : time / duration);
        public static float BounceOutIn(float time, float start, float end, float duration) => start + (end - start) * BounceOutIn(duration <= 0f ? 1f : time / duration);
        public static float BackOut(float time, float start, float end, float duration) => start + (end - start) * BackOut(duration <= 0f ? 1f : time / duration);
        public static float BackIn(float time, float start, float end, float duration) => start + (end - start) * BackIn(duration <= 0f ? 1f : time / duration);
        public static float BackInOut(float time, float start, float end, float duration) => start + (end - start) * BackInOut(duration <= 0f ? 1f : time / duration);
        /// <summary>
        /// BackOutIn(2, 0, 1, 4): t = 0.5 takes the In half, which starts at BackCurve(0) = 0, so
        /// the result is 0.5.
        /// </summary>
        public static float BackOutIn(float time, float start, float end, float duration) => start + (end - start) * BackOutIn(duration <= 0f ? 1f : time / duration);
    }
}
