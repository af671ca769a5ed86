/*
 * Bends a UI RawImage into a curling comic page and lays a shadow strip under it.
 * ComicsPageCurlEffectAppliedImage gives the image a page-curl material, creates a PageShadow
 * child and attaches a SceneTransitionMesh whose ModifyMeshAction runs
 * ComicsPageCurlEffectDataMeshModifier.ModifyMesh. On each rebuild ComicsPageCurlEffectGenerater
 * builds a PagePlane at the rect's size and bends it with a cone modifier, and may apply a
 * perspective projection. ComicsPageShadowGenerator then clones that finished plane and reshapes
 * the clone into the shadow. Both planes are stored in the shared ComicsPageCurlEffectData, so the
 * shadow must be built after the curl.
 */
using ZenviRen.Presentation;
using static ZenviRen.Presentation.Transition;
using Melvezo;
using IxmeZa;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
    public class PagePlaneProjectionViewportModifier : PagePlaneModifier
    {
        public float PerspectiveBias;
        public Vector2 ViewportSize;

        public PagePlaneProjectionViewportModifier(float perspectiveBias, Vector2 viewportSize)
        {
            PerspectiveBias = perspectiveBias;
            ViewportSize = viewportSize;
        }

        /// <summary>
        /// The matrix is rebuilt for every vertex, but its values depend only on the two fields.
        /// With n = PerspectiveBias * 1000, the far plane sits 100 units beyond it. For example,
        /// PerspectiveBias 1 gives n = 1000, f = 1100, m22 = 21 and m23 = -22000.
        /// </summary>
        public void Modify(ref PagePlane plane)
        {
            Vector3[] positions = plane.Positions;
            for (int i = 0; i < positions.Length; i++)
            {
                float perspectiveFocus = PerspectiveBias * 1000;
                float fixedZ = 100;
                var n = perspectiveFocus; // near-Z
                var f = n + fixedZ;       // far-Z
                Matrix4x4 mat = Matrix4x4.zero;
                mat.m00 = -(2 * n) / ViewportSize.x;
                mat.m11 = -(2 * n) / ViewportSize.y;
                mat.m22 = (f + n) / (f - n);
                mat.m23 = -(2 * f * n) / (f - n);
                mat.m32 = -1;
                // The vertex is pushed back by n, so m32 = -1 makes w = -(z + n). For x this gives
                // x' = 2n·x / (W·(z + n)), and the scale below multiplies it by W/2. A vertex at z
                // = 0 keeps its x and y, while positive z pulls it toward the centre. At z = 0, z
                // itself becomes -1.
                Vector4 pos = positions[i];
                pos.w = 1;
                pos.z += perspectiveFocus;
                pos = mat * pos;
                pos.z *= -1;
                // Dividing by w also sets w to 1, and storing the result in the Vector3 array
                // drops it.
                pos /= pos.w;
                positions[i] = pos;

                positions[i].x *= ViewportSize.x * 0.5f;
                positions[i].y *= ViewportSize.y * 0.5f;
            }
        }
    }

    public class PagePlaneShadowModifier : PagePlaneModifier
    {
        private float Factor; // t
        private float ShadowWidth;
        private float ShadowBulge; // shadow height
        private Vector2 TargetPlaneSize;

        public PagePlaneShadowModifier(float factor, float shadowWidth, float shadowBulge, Vector2 targetPlaneSize)
        {
            Factor = factor;
            ShadowWidth = shadowWidth;
            ShadowBulge = shadowBulge;
            TargetPlaneSize = targetPlaneSize;
        }

        /// <summary>
        /// Works on a clone and overwrites every position, so the plane keeps only its topology.
        /// Positions are read as rows of VertexPerEdge vertices (index col + row * len). For each
        /// row, the right end sits near that row's rightmost x, and the left end slides in from
        /// beyond the first row's right side as Factor grows.
        /// </summary>
        public void Modify(ref PagePlane plane)
        {
            var target = plane.Positions;
            int len = plane.VertexPerEdge;
            float width = TargetPlaneSize.x;
            float height = TargetPlaneSize.y;
            Vector3[] pos;
            pos = (Vector3[])plane.Positions.Clone();
            // Rises from 0 at Factor 0 to 0.9 at Factor 0.5, then falls back to 0 at Factor 1. For
            // example, Factor 0.25 gives 0.9 * 0.75 = 0.675.
            float bottomYBias = (-4f * Mathf.Pow(Factor, 2) + 4f * Factor) * 0.9f; // pf(x)=x(-4x+4) max factor=0.5 ^= 100%
            var firstRowMaxX = target.Take(len).Max(vertex => vertex.x);
            var baseX = firstRowMaxX + width * 0.5f;
            for (int row = 0; row < len; row++)
            {
                var v = (float)row / (float)(len - 1);
                // sheet bulge
                float targetRowMaxSheetBulge = (Factor - 1) * ShadowWidth * v;
                var rowMaxX = target.Skip(row * len).Take(len).Max(vertex => vertex.x);
                // The rows span y from -height/2 to +height/2, and every vertex gets z =
                // ShadowBulge.
                var offsetX = (v - .5f) * height;
                var offsetY = ShadowBulge;
                // Worked example: Factor 0.5, ShadowWidth 100, last row. The bulge is -50 and the
                // bias term is 90, so the right end is rowMaxX + 40 and the left end below is
                // rowMaxX - 160.
                var maxshadowPos = new Vector3(rowMaxX + targetRowMaxSheetBulge + ShadowWidth * bottomYBias, offsetX, offsetY);
                var minshadowPos = maxshadowPos - new Vector3(2 * ShadowWidth, 0, 0);
                // At Factor 0 the first row's left end starts 50 units left of (rowMaxX - baseX).
                // It moves to minshadowPos following Factor², and then lerps toward minshadowPos
                // down the rows.
                var firstpos = Vector3.Lerp(new Vector3(rowMaxX - baseX - 50, offsetX, offsetY), minshadowPos, Factor * Factor);
                var targetBase = Vector3.Lerp(firstpos, minshadowPos, v);
                for (int col = 0; col < len; col++)
                {
                    var h = (float)col / (float)(len - 1);
                    var i = col + row * len;
                    // Columns spread evenly from the row's left end to its right end.
                    pos[i] = Vector3.Lerp(targetBase, maxshadowPos, h);
                }
            }

            pos.CopyTo(target, 0);
        }

    }

    public class ComicsPageCurlEffectGenerater
    {
        private void ConeTransform(ref PagePlane plane, float factor,
                                                          float coneApexStart, float coneApexEnd,
                                                          float angle, float scrollBias, float scrollBurst, float skewBias, Vector3 offset)
        {
            var curlModifier = new PagePlaneConeTransformModifier(factor, angle, coneApexStart, coneApexEnd, scrollBias, scrollBurst, skewBias, offset);
            curlModifier.Modify(ref plane);
        }

        private void ProjectionViewportTransform(ref PagePlane plane, float perspectiveBias, Vector2 screenSize)
        {
            PagePlaneProjectionViewportModifier viewportModifier = new PagePlaneProjectionViewportModifier(perspectiveBias, screenSize);
            viewportModifier.Modify(ref plane);
        }

        /// <summary>
        /// Order matters. Normals come from the cone-bent plane before any projection, and UI
        /// vertices are generated last so they carry the projected positions.
        /// </summary>
        public void Generate(out PagePlane curledImagePlane, float imageWidth, float imageHeight, float posZ,
                                                 float progress, ComicsPageCurlProperties pageCurlProperties)
        {
            var coneApexPos = new Vector3((1 - progress) * pageCurlProperties.ScrollBias,
                                                                    -pageCurlProperties.ConeApexStart - progress * (pageCurlProperties.ConeApexEnd - pageCurlProperties.ConeApexStart),
                                                                    posZ);

            if (coneApexPos.Approximately(new Vector3(0, 0, posZ)))
            {
                coneApexPos = new Vector3(0.01f, 0.01f, posZ);
            }

            var curlAngle = pageCurlProperties.CurlAngle * progress;
            // At progress 0 this is about 1.05 × ScrollBurst, and at progress 1 about 0.32 ×. The
            // square root stays real only for progress up to 1.1.
            var scrollBurst = pageCurlProperties.ScrollBurst * Mathf.Sqrt(1.1f - progress);
            curledImagePlane = new PagePlane(pageCurlProperties.VertexPerEdge, new Vector3(0, 0, 0), new Vector3(imageWidth, imageHeight, 0));
            // The offset passed is minus half the image size, with the rect's local z.
            ConeTransform(ref curledImagePlane, progress, pageCurlProperties.ConeApexStart, pageCurlProperties.ConeApexEnd, curlAngle, pageCurlProperties.ScrollBias, scrollBurst, pageCurlProperties.SkewBias, new Vector3(-imageWidth * 0.5f, -imageHeight * 0.5f, posZ));
            curledImagePlane.GenerateNormals();

            if (pageCurlProperties.IsPerspective)
            {
                ProjectionViewportTransform(ref curledImagePlane, pageCurlProperties.PerspectiveBias, new Vector2(imageWidth, imageHeight));
            }

            curledImagePlane.GenerateUIVertices();
        }
    }

    public class ComicsPageShadowGenerator
    {
        public void Generate(out PagePlane shadowPlane, ref PagePlane targetImagePlane, float factor, float shadowWidth, float shadowBulge, Vector2 imageSize)
        {
            shadowPlane = targetImagePlane.Clone();
            PagePlaneShadowModifier shadowModifier = new PagePlaneShadowModifier(factor, shadowWidth, shadowBulge, imageSize);
            shadowModifier.Modify(ref shadowPlane);
        }
    }

    public class ComicsPageCurlEffectData : EffectData
    {
        public PageShadow PageShadow;
        public PagePlane ImagePlane;
        public Vector2 TouchStartPosition;
        public Vector2 TouchPrevPosition;
        public Vector2 PrevDeltaPosition;
        public ComicsPageCurlProperties PageCurlProperties;
        public ComicsPageTouchTrackingProperties TouchTrackingProperties;
    }

    public class ComicsPageCurlEffectDataMeshModifier
    {
        private ComicsPageCurlEffectData pageCurlEffectData;

        public ComicsPageCurlEffectDataMeshModifier(ComicsPageCurlEffectData pageCurlEffectData)
        {
            this.pageCurlEffectData = pageCurlEffectData;
        }

        public Action<VertexHelper, RectTransform, float> ModifyMeshAction()
        {
            return (vh, rectTr, progress) => ModifyMesh(vh, rectTr, progress);
        }

        /// <summary>
        /// Runs on each mesh rebuild. A new curled plane and a new shadow plane are written into
        /// the shared effect data every time.
        /// </summary>
        public void ModifyMesh(VertexHelper vertexHelper, RectTransform rectTransform, float progress)
        {
            // show page curl effect.
            if (!progress.IsValid())
            {
                // A progress that IsValid rejects is treated as 0.
                progress = 0.0f;
            }

            var rectTrSize = new RectTransformRectSize(rectTransform).RectSize;
            var imageWidth = rectTrSize.x;
            var imageHeight = rectTrSize.y;
            var localPosition = rectTransform.localPosition;
            var posZ = localPosition.z;

            ComicsPageCurlEffectGenerater pageCurlPlaneGenerator = new ComicsPageCurlEffectGenerater();
            ComicsPageShadowGenerator shadowGenerater = new ComicsPageShadowGenerator();
            pageCurlPlaneGenerator.Generate(out pageCurlEffectData.ImagePlane, imageWidth, imageHeight, posZ,
                                                            progress, pageCurlEffectData.PageCurlProperties);
            // The shadow clones the just-generated curl plane, so this call has to follow the curl
            // generation. Shadow width and bulge are fixed at 100.
            shadowGenerater.Generate(out pageCurlEffectData.PageShadow.Plane, ref pageCurlEffectData.ImagePlane, progress, 100, 100, rectTrSize);

            // Only the curled page's vertices go into this VertexHelper. The shadow has its own
            // mesh, which is refreshed here from its new plane.
            pageCurlEffectData.PageShadow.SyncMeshAndPagePlane();
            vertexHelper.AddUIVertexStream(pageCurlEffectData.ImagePlane.UIVertices, pageCurlEffectData.ImagePlane.Indices.ToList()); // Add the vertex stream.
        }
    }

    internal class RectTransformRectSize
    {
        public Vector2 RectSize { get; private set; }

        public RectTransformRectSize(RectTransform rectTransform)
        {
            RectSize = GetRectSizeFrom(rectTransform);
        }

        /// <summary>
        /// Unity's GetLocalCorners fills bottom-left, top-left, top-right, bottom-right. So the
        /// width is bottom-right x minus bottom-left x, and the height is top-left y minus
        /// bottom-left y.
        /// </summary>
        private Vector2 GetRectSizeFrom(RectTransform rectTransform)
        {
            var pointArray = new Vector3[4];
            rectTransform.GetLocalCorners(pointArray);
            var left = pointArray[0].x;
            var right = pointArray[3].x;
            var top = pointArray[1].y;
            var bottom = pointArray[0].y;
            var width = right - left;
            var height = top - bottom;

            return new Vector2(width, height);
        }
    }

    public class ComicsPageCurlEffectAppliedImage
    {
        private RawImage curledImage;
        private ComicsPageCurlEffectData pageCurlEffectData;

        private Vector4 ClipBorder;
        private SceneTransitionMesh mesh;
        private readonly string pageShadowInstanceName = "PageShadowInstance";

        /// <summary>
        /// Curls the image: the page-curl material, a page shadow under it and the mesh modifier
        /// that bends it by Progress. The clip border is the image's own rect.
        /// </summary>
        public ComicsPageCurlEffectAppliedImage(RawImage curledImage, ComicsPageCurlEffectData pageCurlEffectData)
        {
            this.curledImage = curledImage;
            this.pageCurlEffectData = pageCurlEffectData;

            Rect rect = curledImage.rectTransform.rect;
            ClipBorder = new Vector4(rect.xMin, rect.yMin, rect.xMax, rect.yMax);

            // ClipBorder is set first because both the material and the shadow use it. The mesh
            // action is attached last, since ModifyMesh writes to PageShadow.Plane and so needs
            // the shadow to exist.
            InitializeCurledImagesMaterial();
            CreatePageShadowUnderCurledImage();
            AttachSceneTransitionMesh();
        }

        public float Progress
        {
            get
            {
                return mesh.Progress;
            }
            set
            {
                // The value goes to both the mesh and the shared effect data.
                mesh.Progress = value;
                pageCurlEffectData.CurrentProgress = value;
            }
        }

        public void SetPageShadowShaderProperties(Vector4 clipBorder, Gradient shadowGradient)
        {
            // Forwards the border and gradient to the shadow's own material.
            pageCurlEffectData.PageShadow.SetShaderProperties(clipBorder, shadowGradient);
        }

        public void SetPageShaderProperties(Vector4 clipBorder, float backfaceContrast, float backfaceBrightness)
        {
            curledImage.material.SetVector("_ClipBorder", clipBorder);
            curledImage.material.SetFloat("_BackfaceContrast", backfaceContrast);
            curledImage.material.SetFloat("_BackfaceBrightness", backfaceBrightness);
        }

        /// <summary>
        /// Destroys CurledImage and PageShadow under CurledImage.
        /// </summary>
        public void DestroySelf()
        {
            // Detaching the mesh action first stops a later rebuild from touching PageShadow once
            // it is set to null below.
            mesh.ModifyMeshAction = null;

            pageCurlEffectData.CurrentProgress = 0.0f;
            if (pageCurlEffectData.PageShadow.gameObject != null)
            {
                pageCurlEffectData.PageShadow.gameObject.DestroySelf();
            }
            pageCurlEffectData.PageShadow = null;
        }

        private void InitializeCurledImagesMaterial()
        {
            // A new Material is created for each setup from the bundled page-curl shader.
            curledImage.material = GenerateMaterialWithPageCurlShader();
            this.SetPageShaderProperties(ClipBorder, pageCurlEffectData.PageCurlProperties.BackfaceContrast, pageCurlEffectData.PageCurlProperties.BackfaceBrightness);
        }

        private void CreatePageShadowUnderCurledImage()
        {
            pageCurlEffectData.PageShadow = CreatePageShadowtAt(curledImage.transform);
        }

        private void AttachSceneTransitionMesh()
        {
            mesh = curledImage.GetOrAddComponent<SceneTransitionMesh>();
            mesh.ModifyMeshAction = new ComicsPageCurlEffectDataMeshModifier(pageCurlEffectData).ModifyMeshAction();
        }

        private Material GenerateMaterialWithPageCurlShader()
        {
            return new Material(BundleResources.Load<Shader>("Shaders/ComicsPageCurlEffect"));
        }

        private PageShadow CreatePageShadowtAt(Transform parent)
        {
            // Removes a shadow left by an earlier setup on the same image, so repeated
            // construction does not stack shadows.
            DestoryExistingShadowGameObjectUnder(parent);

            PageShadow.PageShadowProperty pageShadowParam = new PageShadow.PageShadowProperty()
            {
                VertexPerEdge = 5,
                ClipBorder = ClipBorder,
                ShadowGradient = pageCurlEffectData.PageCurlProperties.PageCurlShadowGradient,
            };
            var pageShadow = new PageShadow(pageShadowInstanceName, pageShadowParam);
            pageShadow.gameObject.transform.SetParent(parent);
            return pageShadow;
        }

        private void DestoryExistingShadowGameObjectUnder(Transform root)
        {
            Transform existingShowShodow = root.FindChildByName(pageShadowInstanceName);
            if (existingShowShodow != null)
            {
                // Unity's Destroy is deferred to the end of the frame and is not meant for edit
                // mode, which is why DestroyImmediate is used outside play mode.
                if (Application.isPlaying)
                {
                    UnityEngine.Object.Destroy(existingShowShodow.gameObject);
                }
                else
                {
                    UnityEngine.Object.DestroyImmediate(existingShowShodow.gameObject);
                }
            }
        }
    }
}
