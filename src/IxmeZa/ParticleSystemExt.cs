/*
 * Estimates how long a particle effect keeps producing visible output. GetTotalDurtaion goes
 * through the given ParticleSystem and every ParticleSystem under it. For each one it adds the
 * main module's duration, the result of GetMaxStartDelay and the result of GetMaxLifetime, then
 * keeps the largest sum. Both helpers read a MinMaxCurve from the main module and switch on its
 * mode. They return the constant, the larger of two constants, or the largest keyframe value times
 * curveMultiplier. Nothing is cached, so every call reads the current settings again.
 */
using System;
using System.Runtime.CompilerServices;

using UnityEngine;

namespace IxmeZa
{
    internal static class ParticleSystemExt
    {

        /// <summary>
        /// 获取粒子系统中的最大起始延迟。
        /// </summary>
        /// <param name="ps">需要获取最大延迟的粒子系统。</param>
        /// <returns>粒子系统中最大的起始延迟。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float GetMaxStartDelay(this ParticleSystem ps)

        {

            // Because max starts at 0, the Curve and TwoCurves modes never return less than 0, and
            // a curve with no keyframes gives 0.
            var max = 0f;


            var main = ps.main;

            switch (main.startDelay.mode)

            {


                // 传入的起始延迟是常量，直接获取

                case ParticleSystemCurveMode.Constant:

                    max = ps.main.startDelay.constant;

                    break;


                // 从双常量之中获取最大的

                case ParticleSystemCurveMode.TwoConstants:

                    max = Mathf.Max(ps.main.startDelay.constantMin, ps.main.startDelay.constantMax);

                    break;


                // 曲线需要从全部的关键帧当中获取最大值

                case ParticleSystemCurveMode.Curve:


                    // The maximum is taken over key values scaled by the curve multiplier.
                    var curveKeyframes = ps.main.startDelay.curve.keys;

                    // Only the keyframe values are sampled, each scaled by the multiplier.
                    // Example: keys 0.2 and 0.5 with curveMultiplier 2 give max(0, 0.4, 1.0) =
                    // 1.0.
                    for (var i = 0; i < curveKeyframes.Length; i++)

                    {

                        var keyframe = curveKeyframes[i];

                        max = Mathf.Max(max, keyframe.value * ps.main.startDelay.curveMultiplier);

                    }

                    break;




                // Both bounding curves feed the same running max, so the result is the highest
                // scaled key found on either curve.
                case ParticleSystemCurveMode.TwoCurves:
                    var keyframesMin = ps.main.startDelay.curveMin.keys;


                    for (var i = 0; i < keyframesMin.Length; i++)

                    {

                        var keyframe = keyframesMin[i];

                        max = Mathf.Max(max, keyframe.value * ps.main.startDelay.curveMultiplier);

                    }
                    var keyframesMax = ps.main.startDelay.curveMax.keys;
                    for (var i = 0; i < keyframesMax.Length; i++)

                    {

                        var keyframe = keyframesMax[i];

                        max = Mathf.Max(max, keyframe.value * ps.main.startDelay.curveMultiplier);

                    }

                    break;

            }

            return max;

        }

        /// <summary>
        /// 获取粒子系统中的最大生命周期（持续时间）
        /// </summary>
        /// <param name="ps">需要获取最大生命周期的粒子系统</param>
        /// <returns>粒子系统中最大的生命周期值</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float GetMaxLifetime(this ParticleSystem ps)

        {

            var max = 0f;



            var main = ps.main;

            // This uses the same mode dispatch as GetMaxStartDelay, applied to startLifetime, so
            // it yields the longest lifetime a newly emitted particle can be given.
            switch (main.startLifetime.mode)
            {

                case ParticleSystemCurveMode.Constant:

                    max = ps.main.startLifetime.constant;

                    break;



                case ParticleSystemCurveMode.TwoConstants:

                    max = Mathf.Max(ps.main.startLifetime.constantMin, ps.main.startLifetime.constantMax);

                    break;



                case ParticleSystemCurveMode.Curve:

                    var curveKeyframes = ps.main.startLifetime.curve.keys;

                    for (var i = 0; i < curveKeyframes.Length; i++)

                    {

                        var keyframe = curveKeyframes[i];

                        max = Mathf.Max(max, keyframe.value * ps.main.startLifetime.curveMultiplier);

                    }

                    break;


                case ParticleSystemCurveMode.TwoCurves:
                    var keyframesMin = ps.main.startLifetime.curveMin.keys;


                    for (var i = 0; i < keyframesMin.Length; i++)

                    {

                        var keyframe = keyframesMin[i];

                        max = Mathf.Max(max, keyframe.value * ps.main.startLifetime.curveMultiplier);

                    }
                    var keyframesMax = ps.main.startLifetime.curveMax.keys;
                    for (var i = 0; i < keyframesMax.Length; i++)

                    {

                        var keyframe = keyframesMax[i];

                        max = Mathf.Max(max, keyframe.value * ps.main.startLifetime.curveMultiplier);

                    }

                    break;

            }

            return max;

        }

        /// <summary>
        /// 获取粒子系统的总持续时间。
        /// 遍历传入的粒子系统及其所有子粒子系统，计算每个粒子系统的持续时间、最大起始延迟和最大存活时间，
        /// 并返回最大的值作为粒子系统的总持续时间。
        /// </summary>
        /// <param name="ps">粒子系统实例，用于获取总持续时间。</param>
        /// <returns>粒子系统的总持续时间。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float GetTotalDurtaion(this ParticleSystem ps)

        {

            var max = 0f;

            // GetComponentsInChildren includes the component on ps's own GameObject, so a system
            // with no children is still measured.
            var psArray = ps.GetComponentsInChildren<ParticleSystem>();

            foreach (var item in psArray)

            {

                // A system's worst case is its duration plus its longest delay plus its longest
                // lifetime. Example: duration 2, delay 0.5 and lifetime 1.5 give 4. The largest
                // such sum across the hierarchy is returned.
                max = Math.Max(max, item.main.duration + item.GetMaxStartDelay() + item.GetMaxLifetime());

            }

            return max;

        }



    }

}
