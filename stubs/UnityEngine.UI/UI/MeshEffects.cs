// Stand-in for UnityEngine.UI.VertexHelper, BaseMeshEffect and Shadow: vertex lists and the effects that edit them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class VertexHelper : IDisposable
    {
        List<Vector3> m_Positions = new List<Vector3>();
        List<Color32> m_Colors = new List<Color32>();
        List<Vector2> m_Uv0S = new List<Vector2>();
        List<Vector2> m_Uv1S = new List<Vector2>();
        List<Vector2> m_Uv2S = new List<Vector2>();
        List<Vector2> m_Uv3S = new List<Vector2>();
        List<Vector3> m_Normals = new List<Vector3>();
        List<Vector4> m_Tangents = new List<Vector4>();
        List<int> m_Indices = new List<int>();

        static readonly Vector4 s_DefaultTangent = new Vector4(1.0f, 0.0f, 0.0f, -1.0f);
        static readonly Vector3 s_DefaultNormal = Vector3.back;

        public VertexHelper() { }

        public VertexHelper(Mesh m)
        {
            // Only positions, uv0 and triangles are read from the mesh. Colours become opaque
            // white, and uv1 to uv3, normals and tangents take the defaults. Unity's VertexHelper
            // instead copies the mesh's own colours, all four uv channels, normals and tangents.
            if (m == null) return;
            var vertices = m.vertices;
            if (vertices != null) m_Positions.AddRange(vertices);
            var uv = m.uv;
            if (uv != null) m_Uv0S.AddRange(uv);
            var triangles = m.triangles;
            if (triangles != null) m_Indices.AddRange(triangles);
            while (m_Colors.Count < m_Positions.Count) m_Colors.Add(new Color32(255, 255, 255, 255));
            while (m_Uv0S.Count < m_Positions.Count) m_Uv0S.Add(Vector2.zero);
            while (m_Uv1S.Count < m_Positions.Count) m_Uv1S.Add(Vector2.zero);
            while (m_Uv2S.Count < m_Positions.Count) m_Uv2S.Add(Vector2.zero);
            while (m_Uv3S.Count < m_Positions.Count) m_Uv3S.Add(Vector2.zero);
            while (m_Normals.Count < m_Positions.Count) m_Normals.Add(s_DefaultNormal);
            while (m_Tangents.Count < m_Positions.Count) m_Tangents.Add(s_DefaultTangent);
        }

        public void Clear()
        {
            m_Positions.Clear(); m_Colors.Clear(); m_Uv0S.Clear(); m_Uv1S.Clear(); m_Uv2S.Clear(); m_Uv3S.Clear();
            m_Normals.Clear(); m_Tangents.Clear(); m_Indices.Clear();
        }

        public int currentVertCount => m_Positions.Count;
        public int currentIndexCount => m_Indices.Count;

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex.position = m_Positions[i];
            vertex.color = m_Colors[i];
            vertex.uv0 = m_Uv0S[i];
            vertex.uv1 = m_Uv1S[i];
            vertex.uv2 = m_Uv2S[i];
            vertex.uv3 = m_Uv3S[i];
            vertex.normal = m_Normals[i];
            vertex.tangent = m_Tangents[i];
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            m_Positions[i] = vertex.position;
            m_Colors[i] = vertex.color;
            m_Uv0S[i] = vertex.uv0;
            m_Uv1S[i] = vertex.uv1;
            m_Uv2S[i] = vertex.uv2;
            m_Uv3S[i] = vertex.uv3;
            m_Normals[i] = vertex.normal;
            m_Tangents[i] = vertex.tangent;
        }

        /// <summary>Copies positions, uvs and triangles into the mesh.</summary>
        public void FillMesh(Mesh mesh)
        {
            // Unity clears the mesh before this check, so an oversized helper leaves an empty
            // mesh. Here the mesh is left as it was when the exception is thrown.
            if (m_Positions.Count >= 65000)
                throw new ArgumentException("Mesh can not have more than 65000 vertices");
            mesh.Clear();
            // Unity's FillMesh also writes uv1 to uv3 and calls RecalculateBounds after these
            // assignments. This stub writes only the first uv channel and does not recalculate
            // bounds.
            mesh.vertices = m_Positions.ToArray();
            mesh.uv = m_Uv0S.ToArray();
            mesh.colors32 = m_Colors.ToArray();
            mesh.normals = m_Normals.ToArray();
            mesh.tangents = m_Tangents.ToArray();
            mesh.triangles = m_Indices.ToArray();
        }

        public void Dispose() => Clear();

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0, Vector2 uv1, Vector2 uv2, Vector2 uv3, Vector3 normal, Vector4 tangent)
        {
            m_Positions.Add(position);
            m_Colors.Add(color);
            m_Uv0S.Add(uv0);
            m_Uv1S.Add(uv1);
            m_Uv2S.Add(uv2);
            m_Uv3S.Add(uv3);
            m_Normals.Add(normal);
            m_Tangents.Add(tangent);
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0, Vector2 uv1, Vector3 normal, Vector4 tangent)
            => AddVert(position, color, uv0, uv1, Vector2.zero, Vector2.zero, normal, tangent);

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
            => AddVert(position, color, uv0, Vector2.zero, s_DefaultNormal, s_DefaultTangent);

        public void AddVert(UIVertex v) => AddVert(v.position, v.color, v.uv0, v.uv1, v.uv2, v.uv3, v.normal, v.tangent);

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_Indices.Add(idx0);
            m_Indices.Add(idx1);
            m_Indices.Add(idx2);
        }

        public void AddUIVertexStream(List<UIVertex> verts, List<int> indices)
        {
            if (verts != null)
                foreach (var v in verts) AddVert(v);
            if (indices != null) m_Indices.AddRange(indices);
        }

        /// <summary>Every three vertices of the list make one triangle.</summary>
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            if (verts == null) return;
            int start = currentVertCount;
            foreach (var v in verts) AddVert(v);
            for (int i = 0; i + 2 < verts.Count; i += 3)
                AddTriangle(start + i, start + i + 1, start + i + 2);
        }

        /// <summary>The mesh as a triangle list: three vertices per triangle, in index order.</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            if (stream == null) return;
            stream.Clear();
            foreach (var index in m_Indices)
            {
                var vertex = new UIVertex();
                PopulateUIVertex(ref vertex, index);
                stream.Add(vertex);
            }
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        [NonSerialized] Graphic m_Graphic;

        protected Graphic graphic => m_Graphic != null ? m_Graphic : (m_Graphic = GetComponent<Graphic>());

        protected override void OnEnable()
        {
            base.OnEnable();
            if (graphic != null) graphic.SetVerticesDirty();
        }

        protected override void OnDisable()
        {
            if (graphic != null) graphic.SetVerticesDirty();
            base.OnDisable();
        }

        protected override void OnDidApplyAnimationProperties()
        {
            if (graphic != null) graphic.SetVerticesDirty();
            base.OnDidApplyAnimationProperties();
        }

        public virtual void ModifyMesh(Mesh mesh)
        {
            // The constructor keeps only positions, uv0 and triangles. So colours, normals and
            // tangents already in the mesh come back as defaults after this round trip, while
            // Unity's version keeps them.
            using (var vh = new VertexHelper(mesh))
            {
                ModifyMesh(vh);
                vh.FillMesh(mesh);
            }
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }

    [AddComponentMenu("UI/Effects/Shadow", 80)]
    public class Shadow : BaseMeshEffect
    {
        Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        Vector2 m_EffectDistance = new Vector2(1f, -1f);
        bool m_UseGraphicAlpha = true;
        const float kMaxEffectDistance = 600f;

        protected Shadow() { }

        public Color effectColor
        {
            get => m_EffectColor;
            set { m_EffectColor = value; if (graphic != null) graphic.SetVerticesDirty(); }
        }

        public Vector2 effectDistance
        {
            get => m_EffectDistance;
            set
            {
                value.x = Mathf.Clamp(value.x, -kMaxEffectDistance, kMaxEffectDistance);
                value.y = Mathf.Clamp(value.y, -kMaxEffectDistance, kMaxEffectDistance);
                if (m_EffectDistance == value) return;
                m_EffectDistance = value;
                if (graphic != null) graphic.SetVerticesDirty();
            }
        }

        public bool useGraphicAlpha
        {
            get => m_UseGraphicAlpha;
            set { m_UseGraphicAlpha = value; if (graphic != null) graphic.SetVerticesDirty(); }
        }

        /// <summary>Adds a copy of verts[start..end) moved by (x, y) and tinted with color, placed before the originals.</summary>
        protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
        {
            int neededCapacity = verts.Count + end - start;
            if (verts.Capacity < neededCapacity) verts.Capacity = neededCapacity;
            for (int i = start; i < end; ++i)
            {
                var vt = verts[i];
                verts.Add(vt);
                Vector3 v = vt.position;
                v.x += x;
                v.y += y;
                vt.position = v;
                var newColor = color;
                if (m_UseGraphicAlpha) newColor.a = (byte)((newColor.a * verts[i].color.a) / 255);
                vt.color = newColor;
                verts[i] = vt;
            }
        }

        protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
            => ApplyShadowZeroAlloc(verts, color, start, end, x, y);

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            var output = new List<UIVertex>();
            vh.GetUIVertexStream(output);
            ApplyShadow(output, effectColor, 0, output.Count, effectDistance.x, effectDistance.y);
            vh.Clear();
            vh.AddUIVertexTriangleStream(output);
        }
    }
}
