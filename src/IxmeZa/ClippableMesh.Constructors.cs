using System.Collections.Generic;
using UnityEngine;

namespace IxmeZa
{
    public partial class ClippableMesh
    {
        /// <summary>
        /// The mesh's triangles with their vertices in the image space of rectTm_ (0 to 1 across the
        /// rect), ready to be clipped and filled back.
        /// </summary>
        public ClippableMesh(Mesh mesh, RectTransform rectTm_)
        {
            rectTm = rectTm_;
            original = new MeshPart();

            var meshVertices = mesh.vertices;
            var meshUVs = mesh.uv;
            var meshColors = mesh.colors32;
            for (int i = 0; i < meshVertices.Length; ++i)
            {
                original.vertices.Add(ConvertLocalToImageSpace(meshVertices[i], rectTm));
                original.uvs.Add(meshUVs != null && i < meshUVs.Length ? meshUVs[i] : Vector2.zero);
                original.colors.Add(meshColors != null && i < meshColors.Length ? meshColors[i] : new Color32(255, 255, 255, 255));
            }

            original.triangles.AddRange(mesh.triangles);
        }

        private partial class MeshPart
        {
            public List<Color32> colors;

            public MeshPart()
            {
                vertices = new List<Vector2>();
                uvs = new List<Vector2>();
                colors = new List<Color32>();
                triangles = new List<int>();
            }

            /// <summary>
            /// A copy with lists of its own, so clipping it leaves the source as it is.
            /// </summary>
            public MeshPart(MeshPart source)
            {
                vertices = new List<Vector2>(source.vertices);
                uvs = new List<Vector2>(source.uvs);
                colors = new List<Color32>(source.colors);
                triangles = new List<int>(source.triangles);
            }
        }
    }
}
