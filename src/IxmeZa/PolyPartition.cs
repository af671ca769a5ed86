/*
 * Splits a simple polygon, given as a point list, into convex pieces.
 * PolyPartition.ConvexPartition wraps the caller's list in a Poly, passes it to
 * Partition.ConvexPartition and copies each resulting point list into parts. If no corner is
 * reflex, the polygon is returned unchanged. Otherwise Triangulate ear-clips it into triangles by
 * index, and neighbouring pieces are then merged across a shared edge whenever both joined corners
 * still turn left. Every convexity test treats a positive cross product as a left turn, so the
 * input is expected in counterclockwise order; shared edges are matched by comparing positions
 * with Approximately.
 */
using System;
using System.Collections.Generic;

using Melvezo;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace IxmeZa
{
    public class PolyPartition
    {


        /// <summary>
        /// 将给定的点集分割成多个凸多边形。
        /// </summary>
        /// <param name="points">输入多边形的顶点。</param>
        /// <param name="parts">分割后的凸多边形集合。</param>
        /// <returns>布尔值，表示是否成功分割多边形。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ConvexPartition(List<Vector2> points, List<List<Vector2>> parts)
        {
            // 初始化一个多边形列表
            var polys = new List<Poly>();

            // Poly stores the reference to points without copying it. When the input is already
            // convex, the single part added to parts is therefore the caller's own list.
            var poly = new Poly(points);
            
            // 执行凸多边形分割
            var partitioned = Partition.ConvexPartition(poly, polys);

            // 遍历分割后的每个多边形，并添加到结果集合中
            foreach (var p in polys)
            {
                // Only each part's Points list is handed back; the Poly wrappers are dropped.
                parts.Add(p.Points);
            }

            // When this is false, nothing has been added to parts, because Partition fills polys
            // only on its successful paths.
            return partitioned;
        }

        /// <summary>
        /// 由顶点列表构成的多边形
        /// </summary>
        private class Poly
        {
            public Poly() { }

            public Poly(List<Vector2> points)
            {
                this.points = points;
            }

            /// <summary>
            /// Marked NonSerialized, so the flag is not written out along with the point data.
            /// </summary>
            [NonSerialized] private bool hole;

            public bool Hole
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return hole; }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { hole = value; }
            }

            /// <summary>
            /// 根据提供的点来判断多边形的顺时针或逆时针方向。
            /// </summary>
            public Clockwise Orientation
            {
                // This is the shoelace sum of cross products of consecutive points, wrapping from
                // the last point to the first. Its sign gives the winding.
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    var sum = 0f;

                    for (var i = 0; i < points.Count; i++)
                    {
                        var j = i + 1;
                        if (j == points.Count)
                        {
                            j = 0;
                        }
                        // The sum equals twice the signed area. Example: for the square
                        // (0,0),(1,0),(1,1),(0,1) the terms are 0, 1, 1 and 0, summing to 2, so
                        // Counter is returned.
                        sum += (points[i].x * points[j].y) - (points[i].y * points[j].x);
                    }

                    if (sum > 0)
                    {
                        return Clockwise.Counter;
                    }
                    else if (sum < 0)
                    {
                        return Clockwise.Original;
                    }

                    // A zero sum gives None. This happens with fewer than three points (the terms
                    // cancel) or with collinear points.
                    return Clockwise.None;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    // A zero-area polygon is never inverted, since reversing it cannot change a
                    // sum of zero.
                    if (Orientation != value && Orientation != Clockwise.None)
                    {
                        Invert();
                    }

                }
            }

            /// <summary>
            /// Starts as an empty list, so a Poly built with the parameterless constructor is ready
            /// for Init or Triangle; the other constructor replaces the list with the caller's.
            /// </summary>
            private List<Vector2> points = new List<Vector2>();

            public List<Vector2> Points
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return points; }
            }

            /// <summary>
            /// 清除多边形的点集合并将洞重置为false。
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Clear()
            {
                points.Clear();
                Hole = false;
            }

            /// <summary>
            /// 清空点集合并添加一定数量的向量点
            /// </summary>
            /// <param name="count">添加的向量点的数量</param>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Init(int count)
            {
                // Triangle writes indices 0 to 2 right after Init(3), so Init must leave count
                // entries in points rather than an empty list.
                Clear();
                points.Fill(count);
            }

            /// <summary>
            /// 设置三角形顶点并初始化列表    
            /// </summary>
            /// <param name="a">第一个顶点</param>
            /// <param name="b">第二个顶点</param>
            /// <param name="c">第三个顶点</param>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Triangle(Vector2 a, Vector2 b, Vector2 c)
            {
                Init(3);
                points[0] = a;
                points[1] = b;
                points[2] = c;
            }

            /// <summary>
            /// 颠倒点的顺序。
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Invert()
            {
                // A new list is built and swapped in. Any list obtained earlier from Points,
                // including the constructor argument, keeps the old order.
                var l = new List<Vector2>();
                for (int i = 0; i < points.Count; i++)
                {
                    // Reads from the end backwards. For points a, b, c this yields c, b, a.
                    l.Add(points[points.Count - i - 1]);
                }

                points = l;
            }
        }
        /// <summary>
        /// The values mirror the sign of the orientation sum: positive is Counter, negative is
        /// Original and zero is None.
        /// </summary>
        private enum Clockwise
        {
            None = 0,
            Counter = 1,
            Original = -1,
        }

        /// <summary>
        /// Ear-clipping triangulation and convex merging over Poly point lists. The class holds no
        /// state between calls.
        /// </summary>
        private static class Partition
        {


            /// <summary>
            /// 判断三个点是否构成凸角（叉积为正）
            /// </summary>
            /// <param name="p1">给定点1</param>
            /// <param name="p2">给定点2</param>
            /// <param name="p3">给定点3</param>
            /// <returns>叉积大于零返回真，否则返回假</returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private static bool IsConvex(Vector2 p1, Vector2 p2, Vector2 p3)
            {
                // This is the cross product of (p2 - p1) and (p3 - p1). Example with
                // (0,0),(1,0),(1,1): 1*1 - 1*0 = 1, so the corner is convex. Collinear points give
                // 0 and are not convex.
                var tmp = (p3.y - p1.y) * (p2.x - p1.x) - (p3.x - p1.x) * (p2.y - p1.y);
                if (tmp > 0)
                {
                    return true;
                }
                return false;

            }

            /// <summary>
            /// 判断一个点是否在一个三角形内。
            /// </summary>
            /// <param name="p1">三角形顶点1</param>
            /// <param name="p2">三角形顶点2</param>
            /// <param name="p3">三角形顶点3</param>
            /// <param name="p">待判断的点</param>
            /// <returns>如果点在三角形内返回真，否则返回假</returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private static bool IsInside(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p)
            {
                // For a counterclockwise triangle, p is inside when none of the three
                // sub-triangles formed with p turns left. A point on an edge gives 0 and counts as
                // inside. Example: for (0,0),(2,0),(0,2) and p (0.5,0.5), the three tests give -1,
                // -2 and -1, so the result is true.
                if (IsConvex(p1, p, p2))
                {
                    return false;
                }
                if (IsConvex(p2, p, p3))
                {
                    return false;
                }
                if (IsConvex(p3, p, p1))
                {
                    return false;
                }
                return true;
            }


            /// <summary>
            /// 更新顶点信息，包括判断是否为凸、计算角度、判断是否为三角形的耳朵。
            /// </summary>
            /// <param name="v">需要更新的顶点。</param>
            /// <param name="vertices">顶点列表，用于判断当前顶点是否被其他顶点包围。</param>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private static void UpdateVertex(PartitionVertex v, List<PartitionVertex> vertices)
            {
                // The current ring neighbours are read here. After an ear is unlinked, calling
                // this again judges the vertex against its new previous and next.
                var v1 = v.previous;
                var v3 = v.next;




                // 更新是否为凸
                v.isConvex = IsConvex(v1.p, v.p, v3.p);

                // 更新角度
                var a = (v1.p - v.p).normalized;
                var b = (v3.p - v.p).normalized;
                // angle holds the cosine of the corner, not radians: near 1 for a very sharp
                // corner, 0 for a right angle, -1 for a straight one. Example: edges along (1,0)
                // and (0,1) give 0.
                v.angle = Vector2.Dot(a, b);

                if (v.isConvex)
                {
                    v.isEar = true;
                    // 遍历顶点，检测是否有其他顶点落在该三角形内
                    for (int i = 0; i < vertices.Count; i++)
                    {
                        // Points that share a position with the candidate's own three corners are
                        // skipped. The check is by position, so duplicate coordinates of those
                        // corners are skipped too.
                        if (vertices[i].p.Approximately(v.p))
                        {
                            continue;
                        }

                        if (vertices[i].p.Approximately(v1.p))
                        {
                            continue;
                        }

                        if (vertices[i].p.Approximately(v3.p))
                        {
                            continue;
                        }

                        // A single vertex inside the candidate triangle, or on its edge, is enough
                        // to reject the ear.
                        if (IsInside(v1.p, v.p, v3.p, vertices[i].p))
                        {
                            v.isEar = false;
                            break;
                        }
                    }
                }
                else
                {
                    v.isEar = false;
                }
            }

            /// <summary>
            /// 对给定的多边形进行三角剖分，将三角剖分的结果保存在传入的列表中。
            /// </summary>
            /// <returns>布尔值，表示三角剖分是否成功。</returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static bool Triangulate(Poly poly, List<int> triangles)
            {
                // 顶点数量小于3个则无法构成三角形
                int n = poly.Points.Count;
                // Fewer than three points cannot form a triangle, and triangles is left untouched.
                if (n < 3)
                {
                    return false;
                }

                // 三角形
                if (n == 3)
                {
                    triangles.Add(0);
                    triangles.Add(1);
                    triangles.Add(2);

                    return true;
                }

                // 顶点数量大于3则将多边形分成多个三角形
                var vertices = new List<PartitionVertex>(); // 创建一个顶点列表
                // One PartitionVertex is made per input point. Its index keeps the point's
                // position in poly.Points, so the emitted triangles refer back to the original
                // list.
                for (int i = 0; i < n; i++)
                {
                    vertices.Add(new PartitionVertex());
                }

                PartitionVertex ear = null;

                // 初始化顶点属性
                for (int i = 0; i < n; i++)
                {
                    vertices[i].isActive = true;
                    vertices[i].p = poly.Points[i];
                    vertices[i].index = i;

                    // The wrap-around links make a circular doubly linked ring. Removing an ear
                    // later only relinks its two neighbours.
                    if (i == n - 1)
                    {
                        vertices[i].next = vertices[0];
                    }
                    else
                    {
                        vertices[i].next = vertices[i + 1];
                    }

                    if (i == 0)
                    {
                        vertices[i].previous = vertices[n - 1];
                    }
                    else
                    {
                        vertices[i].previous = vertices[i - 1];
                    }
                }

                for (int i = 0; i < n; i++)
                {
                    UpdateVertex(vertices[i], vertices);
                }

                // Each pass clips one ear, and n - 3 passes leave three active vertices. Example
                // for n = 5: passes 0 and 1 run, the second stops at i == n - 4, and the final
                // loop emits the third triangle, giving n - 2 triangles in all.
                for (int i = 0; i < n - 3; i++)
                {
                    var earFound = false;
                    int j = 0;
                    for (j = 0; j < n; ++j)
                    {
                        if (!vertices[j].isActive)
                        {
                            continue;
                        }

                        if (!vertices[j].isEar)
                        {
                            continue;
                        }
                        // Among the active ears, the one with the largest cosine, meaning the
                        // sharpest corner, wins; on a tie the earliest index is kept.
                        if (!earFound)
                        {
                            earFound = true;
                            ear = vertices[j];
                        }
                        else if (vertices[j].angle > ear.angle)
                        {
                            ear = vertices[j];
                        }
                    }

                    if (!earFound)
                    {
                        // No ear can be found when, for instance, the input is clockwise, because
                        // then every corner fails IsConvex. Triangles added in earlier passes stay
                        // in the list.
                        return false;
                    }

                    var t = new Poly();
                    t.Triangle(ear.previous.p, ear.p, ear.next.p);

                    // Each triangle is emitted as previous, ear, next, which keeps the polygon's
                    // winding.
                    triangles.Add(ear.previous.index);
                    triangles.Add(ear.index);
                    triangles.Add(ear.next.index);

                    // The ear is deactivated and unlinked before its neighbours are updated, so
                    // UpdateVertex sees the shortened ring.
                    ear.isActive = false;
                    ear.previous.next = ear.next;
                    ear.next.previous = ear.previous;

                    // After the last clip, the three remaining vertices are simply the final
                    // triangle, so their ear data is not recomputed.
                    if (i == n - 4)
                    {
                        break;
                    }

                    UpdateVertex(ear.previous, vertices);
                    UpdateVertex(ear.next, vertices);
                }


                // The ring of any active vertex is the last triangle. Breaking after the first one
                // found stops it from being emitted three times.
                for (int i = 0; i < n; ++i)
                {
                    if (!vertices[i].isActive)
                    {
                        continue;
                    }

                    triangles.Add(vertices[i].previous.index);
                    triangles.Add(vertices[i].index);
                    triangles.Add(vertices[i].next.index);

                    break;
                }



                return true;
            }

            /// <summary>
            /// 判断三个点的凸性
            /// </summary>
            /// <param name="p1">点1</param>
            /// <param name="p2">点2</param>
            /// <param name="p3">点3</param>
            /// <returns>如果不是凸，则返回true；否则返回false</returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private static bool IsReflect(Vector2 p1, Vector2 p2, Vector2 p3)
            {
                // Uses the same cross product as IsConvex with the opposite sign test, so a
                // collinear corner counts as neither reflex nor convex.
                var tmp = (p3.y - p1.y) * (p2.x - p1.x) - (p3.x - p1.x) * (p2.y - p1.y);
                if (tmp < 0)
                {
                    return true;
                }
                return false;

            }

            /// <summary>
            /// 对给定的多边形进行凸多边形分割。    
            /// </summary>
            /// <param name="poly">输入的多边形</param>
            /// <param name="parts">分割后的多边形集合</param>
            /// <returns>布尔值，表示是否成功分割多边形</returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static bool ConvexPartition(Poly poly, List<Poly> parts)
            {
                // 存储分割后的多边形
                var partsList = new List<Poly>();
                // Set to 1 as soon as one reflex corner is found. It stays 0 only when every
                // corner turns left or is collinear.
                var convex = 0;
                int i;
                for ( i = 0; i < poly.Points.Count; i++)
                {
                    int lowerindex;
                    int upperindex;
                    // lowerindex and upperindex wrap around, so the first and last points are
                    // tested against their real neighbours.
                    if (i == 0)
                    {
                        lowerindex = poly.Points.Count - 1;
                    }
                    else
                    {
                        lowerindex = i - 1;
                    }

                    if (i == poly.Points.Count - 1)
                    {
                        upperindex = 0;
                    }
                    else
                    {
                        upperindex = i + 1;
                    }

                    if (IsReflect(poly.Points[lowerindex], poly.Points[i], poly.Points[upperindex]))
                    {
                        convex = 1;
                        break;
                    }
                }

                if (convex == 0)
                {
                    // The input Poly itself is added to parts, not a copy.
                    parts.Add(poly);
                    return true;
                }

                var triangles = new List<int>();
                // A failed triangulation returns before anything is added to parts.
                if(!Triangulate(poly, triangles))
                {
                	return false;
                }
                // Each group of three entries in triangles becomes one triangular part built from
                // the original points.
                for (i = 0; i < triangles.Count; i+= 3)
                {
                    var newPoly = new Poly();
                    var index1 = triangles[i];
                    var index2 = triangles[i+1];
                    var index3 = triangles[i+2];
                    
                    newPoly.Triangle(poly.Points[index1], poly.Points[index2], poly.Points[index3]);

                    partsList.Add(newPoly);
                }

                // In this merging pass, each edge p1 to p2 of poly1 is checked against the other
                // parts for the same edge running the other way, p2 to p1. That reversed edge is
                // how two counterclockwise pieces share a diagonal.
                for (int index1 = 0; index1 < partsList.Count; index1++)
                {
                    var poly1 = partsList[index1];
                    for (int j = 0; j < poly1.Points.Count; j++)
                    {
                        Vector2 p1 = poly1.Points[j];
                        int i2 = (j + 1) % poly1.Points.Count;
                        var p2 = poly1.Points[i2];
                        var isFind = false;
                        PolyPartition.Poly poly2 = null;

                        var t1 = 0;
                        var t2 = 0;
                        var poly2Index = index1;
                        // The search starts at index1 and skips index1 itself, so a partner always
                        // has a higher index. That is what lets RemoveAt(poly2Index) below leave
                        // index1 valid.
                        for (; poly2Index < partsList.Count; poly2Index++)
                        {
                            if (index1 == poly2Index)
                            {
                                continue;
                            }
                            poly2 = partsList[poly2Index];

                            for (t1 = 0; t1 < poly2.Points.Count; t1++)
                            {
                                if (!p2.Approximately(poly2.Points[t1]))
                                {
                                    continue;
                                }

                                t2 = (t1 + 1) % poly2.Points.Count;
                                if (!p1.Approximately(poly2.Points[t2]))
                                {
                                    continue;
                                }

                                isFind = true;
                                break;
                            }

                            if (isFind)
                            {
                                break;
                            }
                        }

                        if (!isFind)
                        {
                            continue;
                        }

                        // The first check is at the shared point p1. poly1's point before j, then
                        // p1, then poly2's point after t2 must turn left once the diagonal is
                        // removed.
                        Vector2 joinPoint = poly1.Points[j];
                        int poly1NeighbourIndex;
                        if (j == 0)
                        {
                            poly1NeighbourIndex = poly1.Points.Count - 1;
                        }
                        else
                        {
                            poly1NeighbourIndex = j - 1;
                        }
                        int poly2NeighbourIndex;
                        Vector2 p3 = poly1.Points[poly1NeighbourIndex];
                        if (t2 == poly2.Points.Count - 1)
                        {
                            poly2NeighbourIndex = 0;
                        }
                        else
                        {
                            poly2NeighbourIndex = t2 + 1;
                        }
                        Vector2 p4 = poly2.Points[poly2NeighbourIndex];

                        if (!IsConvex(p3, joinPoint, p4))
                        {
                            continue;
                        }

                        // The second check is at the shared point p2, using poly2's point before
                        // t1 and poly1's point after i2.
                        joinPoint = poly1.Points[i2];
                        if (i2 == poly1.Points.Count - 1)
                        {

                            poly1NeighbourIndex = 0;
                        }
                        else
                        {
                            poly1NeighbourIndex = i2 + 1;
                        }
                        p4 = poly1.Points[poly1NeighbourIndex];
                        if (t1 == 0)
                        {

                            poly2NeighbourIndex = poly2.Points.Count - 1;
                        }
                        else
                        {
                            poly2NeighbourIndex = t1 - 1;
                        }
                        p3 = poly2.Points[poly2NeighbourIndex];
                        if (!IsConvex(p3, joinPoint, p4))
                        {
                            continue;
                        }

                        // The merged polygon holds every point of both pieces, with the two shared
                        // points counted once. Example: poly1 a,b,c sharing b to c (j = 1, i2 = 2)
                        // and poly2 c,b,d (t1 = 0, t2 = 1) give c,a from poly1 and then b,d from
                        // poly2, which is 3 + 3 - 2 = 4 points.
                        var newPoly = new Poly();
                        newPoly.Init(poly1.Points.Count + poly2.Points.Count - 2);
                        var tmp = 0;
                        // Copies poly1 from i2 round to just before j, which takes every point
                        // except p1.
                        for (int i1 = i2; i1 != j;)
                        {
                            newPoly.Points[tmp] = poly1.Points[i1];

                            tmp++;

                            i1 = (i1 + 1) % poly1.Points.Count;
                        }

                        // Copies poly2 from t2, which is p1, round to just before t1. This skips
                        // p2, since p2 was already written first.
                        for (int i1 = t2; i1 != t1;)
                        {
                            newPoly.Points[tmp] = poly2.Points[i1];

                            tmp++;
                            i1 = (i1 + 1) % poly2.Points.Count;
                        }

                        // poly2Index is always greater than index1, so removing it first does not
                        // shift the slot that receives newPoly.
                        partsList.RemoveAt(poly2Index);
                        partsList[index1] = newPoly;

                        poly1 = newPoly;
                        // After the loop increment j becomes 0, so every edge of the merged
                        // polygon is checked again for further merges.
                        j = -1;

                    }
                }

                parts.AddRange(partsList);

                return true;
            }
            /// <summary>
            /// A node of the circular vertex ring that Triangulate clips ears from.
            /// </summary>
            private class PartitionVertex
            {
                /// <summary>
                /// Becomes false once the vertex has been clipped off as an ear.
                /// </summary>
                public bool isActive;
                public bool isConvex;
                public bool isEar;
                /// <summary>
                /// The position of this point in the original poly.Points, used in the emitted
                /// triangle indices.
                /// </summary>
                public int index;
                public Vector2 p;
                /// <summary>
                /// The cosine of the corner, set by UpdateVertex; a larger value means a sharper
                /// corner.
                /// </summary>
                public float angle;
                /// <summary>
                /// The neighbours in the ring of still-active vertices, relinked when an ear is
                /// removed.
                /// </summary>
                public PartitionVertex previous;
                public PartitionVertex next;
            }

        }



    }


}
