/*
 * Builds a curve from a list of Vector3 points by piecewise cubic interpolation that avoids
 * overshoot, handling each component separately. Monotone derives the segment slopes, then a
 * tangent at each point, then the cubic coefficients of each segment, and returns a closure that
 * binary-searches the segment holding x and evaluates that segment's cubic.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace IxmeZa
{
    /// <summary>
    /// Monotone 폴리곤의 큐빅 보간
    /// </summary>
    public class CubicInterpolation
    {
        /// <summary>
        /// Constant-zero curve, cached here and shared by every call that is given a null or empty
        /// list.
        /// </summary>
        private static Func<float, Vector3> zero;
        /// <summary>
        /// Interpolation을 위해 주어진 점들이 전부 x축의 증가점 순서대로 배치되어있어야 한다.
        /// </summary>
        public static Func<float, Vector3> Monotone(List<Vector3> points)
        {
            if (points == null || points.Count == 0)
            {
                return zero ?? (zero = (t) => Vector3.zero);
            }
            else if (points.Count == 1)
            {
                return (t) => points[0];
            }

            // x positions are evenly spaced as idx / (Count - 1), so the input's own x values are
            // ignored; with 4 points, xs gives 0, 1/3, 2/3, 1 and the last point sits at 1.
            Func<int, float> xs = idx => (float)idx / (points.Count - 1);
            List<Vector3> ys = points;

            int count = points.Count;
            List<Vector3> dys = new List<Vector3>();
            List<float> dxs = new List<float>();
            List<Vector3> m = new List<Vector3>();
            for (int i = 0; i < count - 1; ++i)
            {
                var dx = xs(i + 1) - xs(i);
                var dy = ys[i + 1] - ys[i];
                dxs.Add(dx);
                dys.Add(dy);
                m.Add(dy / dx);
            }

            List<Vector3> c1s = new List<Vector3>() { m[0] };
            for (int i = 0; i < dxs.Count - 1; ++i)
            {
                var _m = m[i];
                var m_ = m[i + 1];
                var dx_ = dxs[i];
                var dx = dxs[i + 1];
                var common = dx_ + dx;
                Vector3 dy = Vector3.zero;
                // A tangent component is nonzero only where both neighbouring slopes share a sign,
                // so turning or flat points get a zero tangent and the divisions below never
                // divide by a zero slope.
                for (int j = 0; j < 3; ++j)
                {
                    if (_m[j] * m_[j] > 0) // 인접한 기울기의 부호가 같은 경우
                    {
                        // This is a weighted harmonic mean of the two slopes. With even spacing of
                        // 1/3 it reduces to 2 / (1/_m + 1/m_), so slopes 3 and 6 give 4.
                        dy[j] = 3 * common / ((common + dx) / _m[j] + (common + dx_) / m_[j]);
                    }
                }
                c1s.Add(dy);
            }
            c1s.Add(m[m.Count - 1]);

            List<Vector3> c2s = new List<Vector3>();
            List<Vector3> c3s = new List<Vector3>();
            for (int i = 0; i < c1s.Count - 1; ++i)
            {
                var c1 = c1s[i];
                var m_ = m[i];
                var invDx = 1 / dxs[i];
                // These are the Hermite coefficients: c2 = (3m - 2c1 - c1next)/dx and c3 = (c1 +
                // c1next - 2m)/dx², so the cubic matches both end values and both end tangents.
                var common_ = c1 + c1s[i + 1] - m_ - m_;
                c2s.Add((m_ - c1 - common_) * invDx);
                c3s.Add(common_ * invDx * invDx);
            }

            return (x) =>
            {
                var idx = points.Count - 1;
                // When x is exactly 1, the stored last point is returned directly, because the
                // search below only holds segment starts.
                if (x == xs(idx))
                {
                    return ys[idx];
                }

                // c3가 정의된 개수(곧 커브 개수) - 1로 끝점을 설정한다.
                int minIdx = 0, midIdx = 0, maxIdx = c3s.Count - 1;
                // With 4 points and x = 0.5, mid 1 (at 1/3) sets min to 2, then mid 2 (at 2/3)
                // sets max to 1, so segment 1 is used with r = 1/6.
                while (minIdx <= maxIdx)
                {
                    midIdx = (int)Math.Floor(0.5f * (minIdx + maxIdx));
                    var mid = xs(midIdx);

                    // 우측
                    if (mid < x)
                    {
                        minIdx = midIdx + 1;
                        continue;
                    }

                    // 좌측
                    if (mid > x)
                    {
                        maxIdx = midIdx - 1;
                        continue;
                    }

                    return ys[midIdx];
                }

                // An x below 0 leaves maxIdx at -1, which is clamped to segment 0. An x above 1
                // leaves it at the last segment, so in both cases the curve is extrapolated.
                idx = Math.Max(0, maxIdx);
                var r = x - xs(idx);
                var rr = r * r;
                return ys[idx] + c1s[idx] * r + c2s[idx] * rr + c3s[idx] * r * rr;
            };
        }
    }
}
