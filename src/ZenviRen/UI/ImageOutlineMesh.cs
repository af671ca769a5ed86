/*
 * Replaces a Simple Image's generated quad with the sprite's own polygon mesh, so the graphic
 * follows the sprite outline rather than its rectangle. ModifyMesh maps the sprite's vertices, UVs
 * and triangles into the RectTransform. Enabling or disabling calls Refresh, which marks the
 * vertices dirty so the mesh is built again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    [DisallowMultipleComponent]
    public class ImageOutlineMesh : BaseMeshEffect
    {
        /// <summary>
        /// The Image whose mesh this effect rebuilds; null when the graphic is not an Image.
        /// </summary>
        public Image Image => graphic as Image;

        public virtual void Refresh()
        {
            graphic.SetVerticesDirty();
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            // When disabled, or when the graphic has no Image or sprite, the mesh is left as the
            // graphic built it.
            if (!enabled)
                return;

            var image = graphic as Image;

            if (image == null)
                return;

            if (image.sprite == null)
                return;

            // Sliced, Tiled and Filled images fall through with their mesh unchanged.
            if (image.type == Image.Type.Simple)
            {
                vh.Clear();

                var sprite_scanescr = image.sprite;
                var vertices = sprite_scanescr.vertices;

                var sprite = image.sprite;

                var uv = sprite.uv;
                var triangles = sprite.triangles;

                RectTransform rt = GetComponent<RectTransform>();

                var rectSize = rt.rect.size;
                var pivotPos = (Vector2.one * 0.5f - rt.pivot) * rectSize;
                // Sprite vertices are in sprite units, and scale maps the sprite bounds onto the
                // rect. For example, 2x1 bounds in a 200x100 rect give (100,100), so vertex
                // (1,0.5) lands at (100,50) before the pivot offset. That offset is zero for a
                // centred pivot and (50,25) for pivot (0,0).
                var scale = new Vector2(rectSize.x / sprite.bounds.size.x, rectSize.y / sprite.bounds.size.y);

                var color = image.color;

                for (int i = 0; i < vertices.Length; i++)
                    vh.AddVert(Vector2.Scale(vertices[i], scale) + pivotPos, color, uv[i]);

                // Triangle indices refer to the vertices just added, which start at zero because
                // vh was cleared first.
                for (int i = 0; i < triangles.Length; i += 3)
                {
                    vh.AddTriangle(triangles[i], triangles[i + 1], triangles[i + 2]);
                }
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            Refresh();

        }

        protected override void OnDisable()
        {
            base.OnDisable();

            Refresh();

        }
    }
}
