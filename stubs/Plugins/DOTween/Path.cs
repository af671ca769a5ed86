// Stands in for DOTween's path (DG.Tweening.Plugins.Core.PathCore.Path): waypoints walked at an even speed, straight or Catmull-Rom.
using System;
using UnityEngine;

namespace DG.Tweening.Plugins.Core.PathCore
{
    public class Path
    {
        public PathType type;
        public Vector3[] wps;
        public float length;
        Vector3[] points;      // the origin then the waypoints
        float[] cumulative;    // length walked at each point

        public Path(PathType type, Vector3[] waypoints)
        {
            this.type = type;
            wps = waypoints ?? new Vector3[0];
        }

        internal void Offset(Vector3 by)
        {
            for (int i = 0; i < wps.Length; i++) wps[i] = wps[i] + by;
        }

        internal void Build(Vector3 origin)
        {
            points = new Vector3[wps.Length + 1];
            points[0] = origin;
            Array.Copy(wps, 0, points, 1, wps.Length);
            cumulative = new float[points.Length];
            for (int i = 1; i < points.Length; i++)
            {
                // a segment's length measured along its curve
                float len = 0f; Vector3 prev = points[i - 1];
                // Each segment is sampled at a fixed 10 steps. DOTween uses the resolution given
                // to the path tween as the number of subdivisions per segment.
                for (int s = 1; s <= 10; s++) { Vector3 p = Segment(i - 1, s / 10f); len += (p - prev).magnitude; prev = p; }
                cumulative[i] = cumulative[i - 1] + len;
            }
            length = cumulative[cumulative.Length - 1];
        }

        Vector3 Segment(int i, float t)
        {
            Vector3 p1 = points[i], p2 = points[Math.Min(i + 1, points.Length - 1)];
            if (type == PathType.Linear) return p1 + (p2 - p1) * t;
            // Any type but Linear, CubicBezier included, is drawn as Catmull-Rom here. DOTween
            // reads CubicBezier waypoints as groups of a point and two control points.
            Vector3 p0 = points[Math.Max(i - 1, 0)], p3 = points[Math.Min(i + 2, points.Length - 1)];
            float t2 = t * t, t3 = t2 * t;
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }

        /// <summary>The point at fraction f (0..1) of the path's length.</summary>
        public Vector3 Evaluate(float f)
        {
            if (points == null || points.Length == 1) return points == null ? Vector3.zero : points[0];
            if (f <= 0f) return points[0];
            if (f >= 1f) return points[points.Length - 1];
            float d = f * length;
            int i = 1;
            while (i < cumulative.Length - 1 && cumulative[i] < d) i++;
            float segLen = cumulative[i] - cumulative[i - 1];
            return Segment(i - 1, segLen <= 0f ? 1f : (d - cumulative[i - 1]) / segLen);
        }
    }
}
