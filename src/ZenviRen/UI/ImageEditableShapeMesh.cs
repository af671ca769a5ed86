/*
 * Clips an Image's generated mesh to an editable polygon stored as points normalised to the
 * RectTransform, with 0 to 1 on each axis; the default is the full unit square. Editing methods
 * move, append, remove or reset points. SetLocalPoint converts a local position into the
 * normalised space and rejects a move that makes two non-adjacent edges cross. ModifyMesh copies
 * the vertex helper into a temporary Mesh, splits the polygon into convex pieces, clips with
 * ClippableMesh and writes the result back. AddPoint, RemovePoint and ResetPoints call Refresh,
 * but SetLocalPoint does not.
 */
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using IxmeZa;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

namespace ZenviRen.UI
{
    public class ImageEditableShapeMesh : ImageOutlineMesh
    {
        private RectTransform rectTm;
        public RectTransform RectTm
        {
            get
            {
                if (rectTm == null)
                    rectTm = GetComponent<RectTransform>();

                return rectTm;
            }
        }

        [HideInInspector, SerializeField] private List<Vector2> points = new List<Vector2>{new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1)};
        public int PointsCount => points.Count;

        private bool IsConvex(List<Vector2> testPoints)
        {
            for (int i = 0; i < testPoints.Count; i++)
            {
                // At each vertex, a is the vector to the next point and b the vector to the
                // previous point. A negative Cross value at any vertex returns false, while zero,
                // meaning collinear, passes.
                Vector2 a = testPoints[(i + 1) % testPoints.Count] - testPoints[i];
                Vector2 b = testPoints[(i - 1 + testPoints.Count) % testPoints.Count] - testPoints[i];
                if (a.Cross(b) < 0)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Tests every pair of edges; a bounding-box reject comes first, then orientation signs.
        /// Adjacent edges share an endpoint and are skipped.
        /// </summary>
        private bool IsSelfIntersection(List<Vector2> testPoints)
        {
            for (int i = 0; i < testPoints.Count; i++)
            {
                Vector2 a = testPoints[i];
                Vector2 b = testPoints[(i + 1) % testPoints.Count];
                for (int j = 0; j < testPoints.Count; j++)
                {
                    // Skips the edge itself and its two neighbours, which share an endpoint. For a
                    // triangle every pair is skipped, so it never reports an intersection.
                    if (i == j || (i + 1) % testPoints.Count == j || (j + 1) % testPoints.Count == i)
                        continue;
                    Vector2 c = testPoints[j];
                    Vector2 d = testPoints[(j + 1) % testPoints.Count];
                    if (Mathf.Max(a.x, b.x) < Mathf.Min(c.x, d.x))
                        continue;
                    if (Mathf.Min(a.x, b.x) > Mathf.Max(c.x, d.x))
                        continue;
                    if (Mathf.Max(a.y, b.y) < Mathf.Min(c.y, d.y))
                        continue;
                    if (Mathf.Min(a.y, b.y) > Mathf.Max(c.y, d.y))
                        continue;
                    // d1 and d2 are the sides of c and d relative to line ab; d3 and d4 are the
                    // sides of a and b relative to line cd.
                    float d1 = (b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y);
                    float d2 = (b.x - a.x) * (d.y - a.y) - (d.x - a.x) * (b.y - a.y);
                    float d3 = (d.x - c.x) * (a.y - c.y) - (a.x - c.x) * (d.y - c.y);
                    float d4 = (d.x - c.x) * (b.y - c.y) - (b.x - c.x) * (d.y - c.y);
                    // Four near-zero values mean collinear segments whose bounding boxes overlap,
                    // and these count as intersecting.
                    if (d1.Approximately(0) && d2.Approximately(0) &&
                        d3.Approximately(0) && d4.Approximately(0))
                        return true;
                    // Only strictly opposite signs count, so an endpoint merely touching the other
                    // edge does not. For a(0,0), b(1,1), c(0,1), d(1,0), d1=1, d2=-1, d3=-1 and
                    // d4=1, so the result is true.
                    if (d1 * d2 < 0 && d3 * d4 < 0)
                        return true;
                }
            }

            return false;
        }

        public Vector3 GetLocalPoint(int idx)
        {
            Rect rectTmRect = RectTm.rect;
            // The lerp is unclamped, so values outside 0 to 1 land outside the rect. With the rect
            // x from -100 to 100, a point x of 0.25 gives -50.
            float x = Mathf.LerpUnclamped(rectTmRect.x, rectTmRect.xMax, points[idx].x);
            float y = Mathf.LerpUnclamped(rectTmRect.y, rectTmRect.yMax, points[idx].y);
            return new Vector3(x, y);
        }

        public bool SetLocalPoint(int idx, Vector3 pos)
        {
            // Returns false when the converted point equals the old one or when the move would
            // self-intersect; in the second case the old point is restored.
            Vector2 oldPoints = points[idx];
            Vector2 newPoints = ClippableMesh.ConvertLocalToImageSpace(pos, RectTm);
            if (oldPoints.Approximately(newPoints)) //값이 달라지지 않음
                return false;
            points[idx] = newPoints;
            if (IsSelfIntersection(points))
            {
                points[idx] = oldPoints;
                return false;
            }
            return true;
        }

        public void AddPoint()
        {
            // The new point is the midpoint of the closing edge, so the outline keeps its shape.
            // For the default square, (0,1) and (0,0) give (0,0.5).
            points.Add(Vector2.Lerp(points.Last(), points.First(), 0.5f));
            Refresh();
        }

        public void RemovePoint()
        {
            // 포인트의 개수가 3개 이하이면
            if (points.Count <= 3)
                return;

            points.RemoveLast();
            Refresh();
        }

        public void ResetPoints()
        {
            points = new List<Vector2>() { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(1f, 1f), new Vector2(0f, 1f) };
            Refresh();
        }

        public override void Refresh()
        {
            base.Refresh();
            // Clearing the cached transform makes the next RectTm access fetch it again.
            rectTm = null;
        }
        
        public override void ModifyMesh(VertexHelper vh)
        {
            if (Image == null || !isActiveAndEnabled)
                return;

            // A new Mesh is created on every rebuild; the DestroyImmediate at the end releases it,
            // and without that call each rebuild would leave one Mesh behind.
            Mesh mesh = new Mesh();
            vh.FillMesh(mesh);

            ClippableMesh clippableMesh = new ClippableMesh(mesh, RectTm);

            // 주어진 도형을 볼록 도형으로 분할
            List<List<Vector2>> convexPolygons = new List<List<Vector2>>();
            if (PolyPartition.ConvexPartition(points, convexPolygons))
            {
                clippableMesh.Clip(convexPolygons);
            }
            else
            {
                clippableMesh.Clip(new List<List<Vector2>>() { points }); //자르는데 실패했으면 원래 폴리곤으로 강제로 자른다
            }

            // The original geometry is replaced by the clipped result.
            vh.Clear();
            clippableMesh.FillTo(vh);
            DestroyImmediate(mesh);
        }

    }
}
