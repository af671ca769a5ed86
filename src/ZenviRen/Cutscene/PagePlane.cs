/*
 * Builds a square grid of vertexPerEdge × vertexPerEdge vertices between two corners, held as
 * parallel arrays indexed by k + vertexPerEdge * j, with k along x and j along y. Generate fills
 * positions, UVs and triangle indices. GenerateNormals and then GenerateUIVertices derive their
 * data from the current Positions, so they must run in that order after any change. Clone copies
 * every array, so a copy can be deformed in place without touching the original.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
	public class PagePlane
	{
		Vector3[] positions; public Vector3[] Positions { get { return positions; } private set { positions = value; } }
		Vector3[] normals; public Vector3[] Normals { get { return normals; } private set { normals = value; } }
		int[] indices; public int[] Indices { get { return indices; } private set { indices = value; } }

		Vector2[] uvs; public Vector2[] UVs { get { return uvs; } private set { uvs = value; } }

		List<UIVertex> uiVertices; public List<UIVertex> UIVertices { get { return uiVertices; } private set { uiVertices = value; } }

		int vertexPerEdge; public int VertexPerEdge { get { return vertexPerEdge; } private set { vertexPerEdge = value; } }
		Vector3 leftBottom; public Vector3 LeftBottom { get { return leftBottom; } private set { leftBottom = value; } }
		Vector3 rightTop; public Vector3 RightTop { get { return rightTop; } private set { rightTop = value; } }

		public PagePlane(int vertexPerEdge, Vector3 leftBottom, Vector3 rightTop)
		{
			this.Generate(vertexPerEdge, leftBottom, rightTop);
		}

		/// <summary>
		/// Normals and UIVertices are copied without a null check, so GenerateNormals and
		/// GenerateUIVertices must have run first. The constructor rebuilds the flat grid, and then
		/// its arrays are replaced by copies of this plane's current data.
		/// </summary>
		public PagePlane Clone()
		{
			var pagePlane = new PagePlane(this.VertexPerEdge, this.LeftBottom, this.RightTop);
			pagePlane.Positions = (Vector3[])this.Positions.Clone();
			pagePlane.Indices = (int[])this.Indices.Clone();
			pagePlane.Normals = (Vector3[])this.Normals.Clone();
			pagePlane.UVs = (Vector2[])this.UVs.Clone();
			pagePlane.UIVertices = new List<UIVertex>(this.UIVertices);
			return pagePlane;
		}

		public void Generate(int vertexPerEdge, Vector3 leftBottom, Vector3 rightTop)
		{
			this.VertexPerEdge = vertexPerEdge;
			this.LeftBottom = leftBottom;
			this.RightTop = rightTop;

			var center = leftBottom;
			// This is the step between neighbouring vertices, so vertexPerEdge must be at least 2.
			// Example: 3 vertices from (0,0,0) to (2,2,0) give a step of (1,1,0), so x and y each
			// take the values 0, 1 and 2.
			var unitVector = (rightTop - leftBottom) / (vertexPerEdge - 1);
			Vector3[] positions; this.GeneratePlanePositions(out positions, center, unitVector, vertexPerEdge);
			Vector2[] uvs; this.GeneratePlaneUVs(out uvs, unitVector, vertexPerEdge);
			int[] indices; this.GeneratePlaneIndices(out indices, vertexPerEdge);

			this.Positions = positions;
			this.Indices = indices;
			this.UVs = uvs;
		}

		/// <summary>
		/// Each vertex gets the average of the face normals of the triangles around it, and a, b,
		/// c, d are the cell's bottom-left, top-left, top-right and bottom-right corners, as in
		/// GeneratePlaneIndices. Example: a=(0,0,0), b=(0,1,0), c=(1,1,0) give ab=(0,-1,0),
		/// ac=(-1,-1,0) and the normal (0,0,-1). The average is not renormalized, so on a curved
		/// grid its length can drop below 1.
		/// </summary>
		public void GenerateNormals()
		{
			int count = this.Positions.Length;
			int vertexPerEdge = this.VertexPerEdge;
			var lists = new List<Vector3>[count];
			for (int i = 0; i < count; i++) lists[i] = new List<Vector3>();
			for (int j = 0;j < vertexPerEdge - 1;j++ )
			{
				for (int i = 0; i < vertexPerEdge - 1; i ++ )
				{
					int a = i + vertexPerEdge * j;
					int b = i + vertexPerEdge * (j + 1);
					int c = i + 1 + vertexPerEdge * (j + 1);
					int d = i + 1 + vertexPerEdge * j;

					var apos = this.Positions[a];
					var bpos = this.Positions[b];
					var cpos = this.Positions[c];
					var dpos = this.Positions[d];
					var ab = apos - bpos;
					var ac = apos - cpos;
					var normal1 = Vector3.Cross(ab, ac).normalized;
					lists[a].Add(normal1);
					lists[b].Add(normal1);
					lists[c].Add(normal1);

					var cd = cpos - dpos;
					var ca = cpos - apos;
					var normal2 = Vector3.Cross(cd, ca).normalized;
					lists[c].Add(normal2);
					lists[d].Add(normal2);
					lists[a].Add(normal2);
				}
			}
			this.Normals = new Vector3[count];
			for (int i = 0; i < count; i++)
			{
				for (int j = 0; j < lists[i].Count; j++)
					this.Normals[i] += lists[i][j];
				// Count is at least 1 when vertexPerEdge is 2 or more. A grid corner collects one
				// or two face normals, and an interior vertex collects six.
				this.Normals[i] /= lists[i].Count;
			}
		}

		/// <summary>
		/// Normals must already be filled. Each vertex keeps its position and normal, puts normal.y
		/// and normal.z into uv0, and packs the grid size, the vertex index and normal.x into the
		/// color bytes.
		/// </summary>
		public void GenerateUIVertices()
		{
			// color(r,g,b,a) = { vertexPerEdge, index, (normal.x + 2) * 10 % 100, (normal.x + 2) * 1000 % 100 }.
			var positions = this.Positions;
			var normals = this.Normals;
			this.UIVertices = new List<UIVertex>();
			for (int i = 0; i < positions.Length; i++)
			{
				UIVertex uiVertex = new UIVertex();
				var normal = normals[i];
				float n = normal.x + 2;
				// Example: normal.x 0.1234 gives n 2.1234, blue 21 and alpha 23 (2123.4 % 100). A
				// byte holds 0–255, so the index is exact only up to vertexPerEdge 16.
				uiVertex.color = new Color32((byte)this.VertexPerEdge, (byte)i, (byte)((n * 10) % 100), (byte)((n * 1000) % 100));
				uiVertex.position = positions[i];
				uiVertex.normal = normal;
				uiVertex.uv0 = new Vector2(normal.y, normal.z);
				this.UIVertices.Add(uiVertex);
			}
		}

		void GeneratePlanePositions(out Vector3[] positions, Vector3 origin, Vector3 unitVector, int vertexPerEdge)
		{
			int vertexCount = vertexPerEdge * vertexPerEdge;
			positions = new Vector3[vertexCount];
			for (int j = 0; j < vertexPerEdge; j++)
			{
				for (int k = 0; k < vertexPerEdge; k++)
				{
					int index = k + vertexPerEdge * j;
					float x = origin.x + (float)k * unitVector.x;
					float y = origin.y + (float)j * unitVector.y;
					// This is the z part of (x, y, 0) projected onto the step vector, so it stays
					// 0 unless the two corners differ in z.
					float z = Vector3.Project(new Vector3(x, y, 0f), unitVector).z;
					positions[index] = new Vector3(x, y, z);
				}
			}
		}

		void GeneratePlaneUVs(out Vector2[] uvs, Vector3 unitVector, int vertexPerEdge)
		{
			int vertexCount = vertexPerEdge * vertexPerEdge;
			uvs = new Vector2[vertexCount];
			for (int j = 0; j < vertexPerEdge; j++)
			{
				float v = (float)j / (float)(vertexPerEdge - 1);
				for (int k = 0; k < vertexPerEdge; k++)
				{
					float u = (float)k / (float)(vertexPerEdge - 1);
					int index = k + vertexPerEdge * j;
					uvs[index] = new Vector2(u, v);
				}
			}
		}

		void GeneratePlaneIndices(out int[] indices, int vertexPerEdge)
		{
			int indexCount = (vertexPerEdge - 1) * (vertexPerEdge - 1) * 6;
			indices = new int[indexCount];
			for (int j = 0; j < vertexPerEdge - 1; j++)
			{
				for (int k = 0; k < vertexPerEdge - 1; k++)
				{
					int bottomLeft = k + vertexPerEdge * j;
					int bottomRight = bottomLeft + 1;
					int topLeft = k + vertexPerEdge * (j + 1);
					int topRight = topLeft + 1;
					// Each cell writes the triangles (bottomLeft, topLeft, topRight) and
					// (topRight, bottomRight, bottomLeft). Example with vertexPerEdge 3: cell k=1,
					// j=1 starts at (1 + 1*2) * 6 = 18 and uses vertices 4, 7, 8 and 5.
					int cellStart = (k + j * (vertexPerEdge - 1)) * 6;
					indices[cellStart] = bottomLeft;
					indices[cellStart + 1] = topLeft;
					indices[cellStart + 2] = topRight;
					indices[cellStart + 3] = topRight;
					indices[cellStart + 4] = bottomRight;
					indices[cellStart + 5] = bottomLeft;
				}
			}
		}
	}

}
