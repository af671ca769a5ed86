/*
 * Bends a PagePlane's positions in place into a page curl. Vertices at or right of a moving cone
 * apex are wrapped around a cone whose opening narrows as Factor rises. Then every vertex is
 * rotated about the y axis by Angle in radians, shifted in y by its z times SkewBias, and moved by
 * Offset. Normals, UVs and UI vertices are left unchanged, so they keep the old shape until they
 * are generated again.
 */
using Melvezo;
using ZenviRen;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
	public class PagePlaneConeTransformModifier : PagePlaneModifier
	{
		public float Factor;
		public float Angle;
		public Vector3 Offset;

		public float ConeApexStart;
		public float ConeApexEnd;
		public float ScrollBias;
		public float ScrollBurst;
		public float SkewBias;

		public PagePlaneConeTransformModifier(float factor, float angle, float coneApexStart, float coneApexEnd,
			float scrollBias, float scrollBurst, float skewBias, Vector3 offset)
		{
			Factor = factor;
			Angle = angle;
			ConeApexStart = coneApexStart;
			ConeApexEnd = coneApexEnd;
			ScrollBias = scrollBias;
			ScrollBurst = scrollBurst;
			SkewBias = skewBias;
			Offset = offset;
		}

		public void Modify(ref PagePlane plane)
		{
			Vector3[] positions = plane.Positions;
			int vertexPerEdge = plane.VertexPerEdge;

			// The apex moves from (ScrollBias, -ConeApexStart) at Factor 0 to (0, -ConeApexEnd) at
			// Factor 1. An apex at about zero is moved off the origin.
			Vector3 cone = new Vector3((1 - this.Factor) * ScrollBias,
				-this.ConeApexStart - Factor * (this.ConeApexEnd - this.ConeApexStart));
			if (cone.Approximately(Vector3.zero))
				cone = new Vector3(0.01f, 0.01f);
			for (int j = 0; j < vertexPerEdge; j++)
			{
				for (int k = 0; k < vertexPerEdge; k++)
				{
					int num = k + vertexPerEdge * j;
					Vector3 position = positions[num];
					float z;

					if (position.x >= cone.x)
                    {
						// At Factor 0, with a positive ScrollBurst, z is π/2, so length equals
						// originDistance. The asin and sin steps then give back the original x
						// with z 0, and the page stays flat.
						z = Mathf.PI / 2 - Mathf.Pow(Factor, 1 / ScrollBurst) * Mathf.PI / 2;
						float originDistance = Vector3.Distance(cone, position);
						float length = originDistance * Mathf.Sin(z);
						float angle = Mathf.Asin((position.x - cone.x) / originDistance);
						if (angle.IsBadDividingFloat())
							angle = 0;
						angle = angle / Mathf.Sin(z);
						if (angle.IsBadDividingFloat())
							angle = 0;
						angle = Mathf.Clamp(angle, -Mathf.PI / 2, Mathf.PI);
						position.x = length * Mathf.Sin(angle) + cone.x;
						position.z = -length * (1 - Mathf.Cos(angle)) * Mathf.Cos(z);
					}
					float rotatedX = position.x * Mathf.Cos(Angle) + position.z * Mathf.Sin(Angle);
					float rotatedZ = -position.x * Mathf.Sin(Angle) + position.z * Mathf.Cos(Angle);
					position.x = rotatedX;
					position.z = rotatedZ;

					z = -position.z * SkewBias;
					position.y = position.y + z;

					position = position + Offset;
					positions[num] = position;
				}
			}
		}
	}

}
