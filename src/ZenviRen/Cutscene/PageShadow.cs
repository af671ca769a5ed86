/*
 * Creates a shadow mesh object and keeps it fed. Generate builds a GameObject with a MeshFilter
 * and a MeshRenderer, a new mesh, and a material from the ComicsPageCurlShadow shader. It then
 * sets the clip border and the gradient texture on that material and starts a PagePlane whose two
 * corners are zero. SyncMeshAndPagePlane copies the plane's current positions, indices and UVs
 * into the mesh.
 */
using IxmeZa;
using UnityEngine;

namespace ZenviRen.Cutscene
{
	public partial class PageShadow
	{
		public class PageShadowProperty
		{
			public int VertexPerEdge;
			public Gradient ShadowGradient;
			public Vector4 ClipBorder;
		}

		PageShadowProperty property;
		public PagePlane Plane;
		Mesh mesh;
		Material material;

		public PageShadow() { }

		public PageShadow(string name, PageShadowProperty property) { this.Generate(name, property); }

		public PageShadowProperty Property { get { return property; } private set { property = value; } }

		public bool Generate(string name, PageShadowProperty property)
		{
			if (property == null)
				return false;
			this.Property = property;

			// This must come before SetShaderProperties, which does nothing while the material is
			// still null.
			this.gameObject = this.CreateMeshedShadowGameObject(name);
			this.SetShaderProperties(property.ClipBorder, property.ShadowGradient);
			this.Plane = new PagePlane(property.VertexPerEdge, Vector3.zero, Vector3.zero);
			this.SyncMeshAndPagePlane();

			return true;
		}

		public void SetShaderProperties(Vector4 clipBorder, Gradient gradient)
		{
			if (material == null)
				return;

			material.SetVector("_ClipBorder", clipBorder);

			var texture = GradientEx.CreateOrFindTexture(gradient, generateAtRuntime: true);
			material.SetTexture("_ColorGradient", texture);
		}

		public void SyncMeshAndPagePlane()
		{
			if (mesh == null || Plane == null)
				return;

			// Vertices are assigned before triangles so every index points to an existing vertex.
			// Normals are not copied.
			mesh.vertices = Plane.Positions;
			mesh.triangles = Plane.Indices;
			mesh.uv = Plane.UVs;
		}

		GameObject CreateMeshedShadowGameObject(string name)
		{
			GameObject shadowObject = new GameObject(name, new System.Type[]
			{
				typeof(MeshFilter),
				typeof(MeshRenderer)
			});
			mesh = new Mesh();

			Shader shader = BundleResources.Load<Shader>("Shaders/ComicsPageCurlShadow");
			material = new Material(shader);

			shadowObject.GetComponent<MeshFilter>().mesh = mesh;
			shadowObject.GetComponent<MeshRenderer>().material = material;
			return shadowObject;
		}
	}
}
