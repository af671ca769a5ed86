/*
 * Clips a UI mesh, held in normalized image space, against convex polygons and writes the result
 * into a VertexHelper. Clip calls ClipByInfiniteLine once per polygon edge, each pass returning a
 * new MeshPart that keeps only the triangles, or pieces of them, on one side of that edge's line.
 * The result replaces the original field, so later Clip calls cut the already clipped mesh, and
 * FillTo maps the vertices back into the RectTransform's local space.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Melvezo;
using System.Runtime.CompilerServices;
using Edge = System.Collections.Generic.KeyValuePair<int, int>;

namespace IxmeZa
{
    public partial class ClippableMesh
    {
        /// <summary>
        /// Current mesh in image space (0..1 across rectTm's rect); read by Clip and FillTo and
        /// replaced by each Clip.
        /// </summary>
        MeshPart original;

        private RectTransform rectTm;

        /// <summary>
        /// Normalizes a local position to the rect: xMin maps to 0, xMax to 1. Example: rect x from
        /// -50 to 50, pos.x 25 gives (25 + 50) / 100 = 0.75.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector2 ConvertLocalToImageSpace(Vector3 pos, RectTransform rectTm)
        {
            Vector2 ret = pos;
            Rect rect = rectTm.rect;
            ret.x = (ret.x - rect.x) / (rect.xMax - rect.x);
            ret.y = (ret.y - rect.y) / (rect.yMax - rect.y);

            return ret;
        }

        /// <summary>
        /// Inverse of ConvertLocalToImageSpace: 0.75 on the same -50..50 rect returns 25; z of the
        /// result is 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector3 ConvertImageToLocalSpace(Vector2 pos, RectTransform rectTm)
        {
            Vector2 ret = pos;
            Rect rect = rectTm.rect;
            ret.x = ret.x * (rect.xMax - rect.x) + rect.x;
            ret.y = ret.y * (rect.yMax - rect.y) + rect.y;

            return ret;
        }

        /// <summary>
        /// Returns a new MeshPart with the part of meshPart on the kept side of the line through
        /// pointOnLine along dirLine, reading the input lists only. Kept vertices and edge cut
        /// points go into fresh lists, and each triangle is re-emitted with its winding kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        MeshPart ClipByInfiniteLine(MeshPart meshPart, Vector2 dirLine, Vector2 pointOnLine, bool flip)
        {

            List<Vector2> vertices = meshPart.vertices;
            List<Vector2> uvs = meshPart.uvs;
            List<Color32> colors = meshPart.colors;
            List<int> triangles = meshPart.triangles;

            // new vertices
            List<Vector2> newVertices = new List<Vector2>();
            List<Vector2> newUVs = new List<Vector2>();
            List<Color32> newColors = new List<Color32>();

            // new triangles
            List<int> newTriangles = new List<int>();

            // Maps an original vertex index to its new index, so a vertex shared by several kept
            // triangles is copied once.
            Dictionary<int, int> oldToNewVtx = new Dictionary<int, int>();
            // One cut vertex per edge. Both callers pass the key as (kept vertex, dropped vertex),
            // so two triangles sharing a cut edge build the same key whatever their winding and
            // reuse one vertex.
            Dictionary<Edge, int> intersectionPts = new Dictionary<Edge, int>();

            System.Action<Edge> InsertIntersectionVtx = delegate (Edge edge) {
                int lhs = edge.Key;
                int rhs = edge.Value;

                if (!intersectionPts.ContainsKey(edge))
                {
                    float ratio = 0;
                    // ratio = -a / t, clamped to 0..1, is the fraction from lhs toward rhs where
                    // the edge meets the line, e.g. a = -1, t = 4 gives 0.25; when t is near zero
                    // 0.5 is used instead of dividing.
                    float t = Vector2Ex.Cross(vertices[rhs] - vertices[lhs], dirLine);
                    float a = Vector2Ex.Cross(vertices[lhs], dirLine) - Vector2Ex.Cross(pointOnLine, dirLine);

                    if (t.Approximately(0))
                        ratio = 0.5f;
                    else
                        ratio = Mathf.Clamp(-a / t, 0, 1);

                    // The index is taken before Add so it names the vertex added next; position,
                    // uv and color share one ratio so the parallel lists stay aligned.
                    intersectionPts.Add(edge, newVertices.Count);
                    newVertices.Add(Vector2.Lerp(vertices[lhs], vertices[rhs], ratio));
                    newUVs.Add(Vector2.Lerp(uvs[lhs], uvs[rhs], ratio));
                    newColors.Add(Color32.Lerp(colors[lhs], colors[rhs], ratio));
                }
            };

            for (int i = 0; i < triangles.Count; i += 3)
            {
                int vertex0 = triangles[i];
                int vertex1 = triangles[i + 1];
                int vertex2 = triangles[i + 2];

                Vector2 v0 = vertices[vertex0];
                Vector2 v1 = vertices[vertex1];
                Vector2 v2 = vertices[vertex2];

                // A vertex is kept when the signed cross value is <= 0; flip negates it to keep
                // the other side, and a vertex exactly on the line is kept either way.
                bool inside0 = Vector2Ex.Cross(dirLine, v0 - pointOnLine) * (flip ? -1 : 1) <= 0;
                bool inside1 = Vector2Ex.Cross(dirLine, v1 - pointOnLine) * (flip ? -1 : 1) <= 0;
                bool inside2 = Vector2Ex.Cross(dirLine, v2 - pointOnLine) * (flip ? -1 : 1) <= 0;

                int insideCnt = (inside0 ? 1 : 0) + (inside1 ? 1 : 0) + (inside2 ? 1 : 0);

                if (inside0) {
                    if (!oldToNewVtx.ContainsKey(vertex0)) {
                        oldToNewVtx.Add(vertex0, newVertices.Count);
                        newVertices.Add(v0);
                        newUVs.Add(uvs[vertex0]);
                        newColors.Add(colors[vertex0]);
                    }
                }

                if (inside1)
                {
                    if (!oldToNewVtx.ContainsKey(vertex1))
                    {
                        oldToNewVtx.Add(vertex1, newVertices.Count);
                        newVertices.Add(v1);
                        newUVs.Add(uvs[vertex1]);
                        newColors.Add(colors[vertex1]);
                    }

                }

                if (inside2)
                {
                    if (!oldToNewVtx.ContainsKey(vertex2))
                    {
                        oldToNewVtx.Add(vertex2, newVertices.Count);
                        newVertices.Add(v2);
                        newUVs.Add(uvs[vertex2]);
                        newColors.Add(colors[vertex2]);
                    }
                }

                if (insideCnt == 0)
                {
                    // no triangle
                }
                else if (insideCnt == 1)
                {
                    // adjust indices ccw
                    if (inside1) {
                        // One kept vertex: rotate the indices cyclically, which keeps winding,
                        // until vertex0 is the kept one; it and the two cut points form one
                        // smaller triangle.
                        int tmp = vertex0;
                        vertex0 = vertex1;
                        vertex1 = vertex2;
                        vertex2 = tmp;
                    }
                    if(inside2) {
                        int tmp = vertex2;
                        vertex2 = vertex1;
                        vertex1 = vertex0;
                        vertex0 = tmp;
                    }

                    Edge left = new Edge(vertex0, vertex1);
                    Edge right = new Edge(vertex0, vertex2);

                    InsertIntersectionVtx(left);
                    InsertIntersectionVtx(right);

                    newTriangles.Add(oldToNewVtx[vertex0]);
                    newTriangles.Add(intersectionPts[left]);
                    newTriangles.Add(intersectionPts[right]);
                }
                else if (insideCnt == 2)
                {
                    // adjust indices ccw
                    if (inside0 == false)
                    {
                        // Two kept vertices: rotate until vertex2 is the dropped one, then split
                        // the quad vertex0, vertex1, cut(1,2), cut(0,2) into two triangles with
                        // the original winding.
                        int tmp = vertex0;
                        vertex0 = vertex1;
                        vertex1 = vertex2;
                        vertex2 = tmp;
                    }
                    if (inside1 == false)
                    {
                        int tmp = vertex2;
                        vertex2 = vertex1;
                        vertex1 = vertex0;
                        vertex0 = tmp;
                    }

                    Edge left = new Edge(vertex1, vertex2);
                    Edge right = new Edge(vertex0, vertex2);

                    InsertIntersectionVtx(right);
                    InsertIntersectionVtx(left);

                    newTriangles.Add(intersectionPts[left]);
                    newTriangles.Add(intersectionPts[right]);
                    newTriangles.Add(oldToNewVtx[vertex1]);
                    newTriangles.Add(intersectionPts[right]);
                    newTriangles.Add(oldToNewVtx[vertex0]);
                    newTriangles.Add(oldToNewVtx[vertex1]);
                }
                else if (insideCnt == 3)
                {
                    newTriangles.Add(oldToNewVtx[vertex0]);
                    newTriangles.Add(oldToNewVtx[vertex1]);
                    newTriangles.Add(oldToNewVtx[vertex2]);
                }
            }

            MeshPart ret = new MeshPart();
            ret.vertices = newVertices;
            ret.uvs = newUVs;
            ret.colors = newColors;
            ret.triangles = newTriangles;

            return ret;
        }

        /// <summary>
        /// Clips a separate copy of the original against each polygon and appends the pieces, so
        /// overlapping polygons give overlapping triangles and an empty list leaves an empty mesh.
        /// Points must be in the vertices' image space.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clip(List<List<Vector2>> convexPoints, bool flip = false)
        {
            MeshPart clippedMesh = new MeshPart();

            for (int i = 0; i < convexPoints.Count; ++i)
            {
                MeshPart current = new MeshPart(this.original);
                List<Vector2> points = convexPoints[i];

                for (int j = 0; j < points.Count; ++j)
                {
                    // Edge j runs from points[j] to the next point; % wraps the last edge to
                    // points[0], e.g. with 4 points j = 3 uses points[0].
                    var dirLine = (points[(j + 1) % points.Count] - points[j]);
                    dirLine.Normalize();

                    // flip acts per edge, so with flip the result is what lies beyond every edge
                    // line at once, not the polygon's outside as a whole.
                    current = this.ClipByInfiniteLine(current, -dirLine, points[j], flip);
                }

                clippedMesh.Merge(current);
            }
            original = clippedMesh;
        }

        /// <summary>
        /// Clips the current mesh by every edge of one polygon in turn; an empty list leaves the
        /// mesh unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clip(List<Vector2> convexPoints, bool flip)
        {
            MeshPart current = new MeshPart(this.original);

            for (int j = 0; j < convexPoints.Count; ++j)
            {
                var dirLine = (convexPoints[(j + 1) % convexPoints.Count] - convexPoints[j]);
                dirLine.Normalize();

                current = this.ClipByInfiniteLine(current, -dirLine, convexPoints[j], flip);
            }

            original = current;
        }

        /// <summary>
        /// Appends after whatever vh already holds; prevVerts shifts each triangle index, e.g. with
        /// 6 existing vertices index 0 becomes 6.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FillTo(VertexHelper vh)
        {
            List<Vector2> vertices = original.vertices;
            List<Vector2> uvs = original.uvs;
            List<Color32> colors = original.colors;
            List<int> triangles = original.triangles;

            int prevVerts = vh.currentVertCount;

            for (int i = 0; i < vertices.Count; ++i)
            {
                vh.AddVert(ConvertImageToLocalSpace(vertices[i], rectTm), 
                    colors[i], uvs[i]);
            }
            

            for (int i = 0; i < triangles.Count; i += 3)
            {
                vh.AddTriangle(prevVerts + triangles[i], prevVerts + triangles[i + 1], prevVerts + triangles[i + 2]);
            }
        }

        private partial class MeshPart
        {
            /// <summary>
            /// Parallel per-vertex lists: index i in vertices, uvs and colors is one vertex;
            /// triangles holds index triples into them.
            /// </summary>
            public List<Vector2> vertices;
            public List<Vector2> uvs;
            public List<int> triangles;

            /// <summary>
            /// Appends other, shifting its triangle indices by the prior vertex count: with 4
            /// existing vertices, other's index 2 becomes 6.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Merge(MeshPart other)
            {
                int offset = vertices.Count;

                vertices.AddRange(other.vertices);
                uvs.AddRange(other.uvs);
                colors.AddRange(other.colors);

                for (int i = 0; i < other.triangles.Count; ++i)
                {
                    triangles.Add(other.triangles[i] + offset);
                }
            }
        }
    }
}
