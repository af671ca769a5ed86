/*
 * Trims a Simple Image's quad to the part of its rect that lies inside the rect of the nearest
 * parent SoftMask. Texture coordinates are trimmed by the same fraction, so the visible texture
 * keeps its placement. Awake finds the mask and turns the component off when there is no mask or
 * the Image is missing or not Simple. ModifyMesh maps the mask corners into this rect's local
 * space, clamps each edge to them, converts the trim fractions into the sprite's texture rect, and
 * rebuilds a single quad. Update marks the vertices dirty whenever either transform reports a
 * change, so the trim follows movement.
 */
using UnityEngine;
using UnityEngine.UI;
using SoftMasking;

namespace ZenviRen.UI
{
    public class ImageCullingBySoftMaskMesh : BaseMeshEffect
    {

        private RectTransform softMaskRectTm;

        private RectTransform rectTm;
        /// <summary>
        /// Looked up on first use and cached.
        /// </summary>
        public RectTransform RectTm
        {
            get
            {
                if (rectTm == null)
                    rectTm = GetComponent<RectTransform>();

                return rectTm;
            }
        }

        protected override void Awake()
        {
            SoftMask softMask = GetComponentInParent<SoftMask>();
            if (softMask == null)
            {
                Debug.LogWarning("계층 구조의 위쪽에 소프트 마스크가 없습니다.");
                enabled = false;
                return;
            }
            else
            {
                softMaskRectTm = softMask.GetComponent<RectTransform>();
                // Marking vertices dirty makes the next graphic rebuild call ModifyMesh.
                if(GetComponent<Image>() != null && GetComponent<Image>().type == Image.Type.Simple)
                    graphic.SetVerticesDirty();
                else
                {
                    Debug.LogWarning("Image 컴포넌트가 없거나 Simple 타입이 아닙니다.");
                    enabled = false;
                    return;
                }
            }
            
            base.Awake();
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            #region 클리핑 영역 계산
            float minU = 0f;
            float minV = 0f;
            float maxU = 1f;
            float maxV = 1f;

            float minX = RectTm.rect.xMin;
            float minY = RectTm.rect.yMin;
            float maxX = RectTm.rect.xMax;
            float maxY = RectTm.rect.yMax;

            // When disabled, the graphic's own mesh is left untouched.
            if (!enabled)
            {
                return;
            }

            if (softMaskRectTm == null)
                return;

            // Maps mask-local points to world space and then into this rect's local space, so both
            // rects share one coordinate system; transforming only the min and max corners yields
            // an axis-aligned box.
            Matrix4x4 matrix = RectTm.worldToLocalMatrix * softMaskRectTm.localToWorldMatrix;
            Rect softMaskRect = softMaskRectTm.rect;

            Vector3 softMaskMin = matrix.MultiplyPoint3x4(new Vector2(softMaskRect.xMin, softMaskRect.yMin));
            Vector3 softMaskMax = matrix.MultiplyPoint3x4(new Vector2(softMaskRect.xMax, softMaskRect.yMax));


            if (RectTm.rect.xMin < softMaskMin.x)
            {
                // Fraction of the width cut from the left: with rect x from -50 to 50 and mask min
                // x at -30, minU = 20/100 = 0.2 and the left edge moves to -30.
                minU = (softMaskMin.x - RectTm.rect.xMin) / (RectTm.rect.xMax - RectTm.rect.xMin);
                minX = softMaskMin.x;
            }

            if (RectTm.rect.xMax > softMaskMax.x)
            {
                // With the mask max x at 40 in the same rect, maxU = 90/100 = 0.9.
                maxU = (softMaskMax.x - RectTm.rect.xMin) / (RectTm.rect.xMax - RectTm.rect.xMin);
                maxX = softMaskMax.x;
            }

            if (RectTm.rect.yMin < softMaskMin.y)
            {
                minV = (softMaskMin.y - RectTm.rect.yMin) / (RectTm.rect.yMax - RectTm.rect.yMin);
                minY = softMaskMin.y;
            }

            if (RectTm.rect.yMax > softMaskMax.y)
            {
                maxV = (softMaskMax.y - RectTm.rect.yMin) / (RectTm.rect.yMax - RectTm.rect.yMin);
                maxY = softMaskMax.y;
            }
            #endregion

            Image image = GetComponent<Image>();
            if (image != null && image.sprite != null)
            {
                // The outer UV is the sprite's area within its texture, so the fractions become
                // texture coordinates. With outer x 0.5 and z 0.75, minU 0.2 becomes 0.55.
                Vector4 outerUV = UnityEngine.Sprites.DataUtility.GetOuterUV(image.sprite);
                minU = Mathf.Lerp(outerUV.x, outerUV.z, minU);
                maxU = Mathf.Lerp(outerUV.x, outerUV.z, maxU);
                minV = Mathf.Lerp(outerUV.y, outerUV.w, minV);
                maxV = Mathf.Lerp(outerUV.y, outerUV.w, maxV);
            }

            Color32 color32According = GetComponent<Image>().color;

            // The original mesh is discarded; only the trimmed quad remains.
            vh.Clear();

            // The vertex order is top-left, top-right, bottom-right, bottom-left, matching
            // triangles 0-1-2 and 2-3-0. The vertex colour comes from the Image.
            vh.AddVert(new Vector3(minX, maxY, RectTm.localPosition.z), color32According, new Vector2(minU, maxV));
            vh.AddVert(new Vector3(maxX, maxY, RectTm.localPosition.z), color32According, new Vector2(maxU, maxV));
            vh.AddVert(new Vector3(maxX, minY, RectTm.localPosition.z), color32According, new Vector2(maxU, minV));
            vh.AddVert(new Vector3(minX, minY, RectTm.localPosition.z), color32According, new Vector2(minU, minV));

            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        /// <summary>
        /// Vertices are dirtied on every frame in which either hasChanged flag stays set.
        /// </summary>
        private void Update()
        {
            //레이아웃을 다시 계산합니다
            if (RectTm.hasChanged == true)
                graphic.SetVerticesDirty();
            else if (softMaskRectTm == null)
                return;
            else if (softMaskRectTm.hasChanged)
                graphic.SetVerticesDirty();
        }
    }
}
