/*
 * Draws the descendant UI graphics of a RectTransform straight into a RenderTexture with
 * immediate-mode GL calls, outside normal canvas rendering. The static constructor reads Graphic's
 * non-public static workerMesh by reflection and builds a fallback material from a bundled shader.
 * RenderGraphicNow returns without drawing when either of these is missing. For each graphic, a
 * rebuild regenerates geometry into the shared worker mesh, which is then drawn at once with a
 * per-graphic copy of its material. The static graphics list is refilled on every call.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;


public static class GraphicRenderTextureHelper
{
    //
    // 필드
    //

    static Mesh workerMesh;
    static Material defaultMaterialForRT;
    static List<Graphic> graphics;

    //
    // 정적 생성자, 함수
    //

    [MethodImpl(MethodImplOptions.NoInlining)]
    static GraphicRenderTextureHelper()
    {
        System.Type type_Graphic = typeof(Graphic);
        // Drawing after Rebuild relies on Graphic regenerating its geometry into this shared
        // static mesh.
        PropertyInfo property_workerMesh = type_Graphic.GetProperty("workerMesh", BindingFlags.Static | BindingFlags.NonPublic);
        if (property_workerMesh == null)
        {
            Debug.LogError("Could not get value from 'Graphic.s_VertexHelper'. GraphicRenderTexture is not available.");
        }
        else
        {
            workerMesh = (Mesh)property_workerMesh.GetValue(null);
            if (workerMesh == null)
            {
                Debug.LogError("Could not get value from 'Graphic.s_VertexHelper'. GraphicRenderTexture is not available.");
            }
        }

        Shader shader = IxmeZa.BundleResources.Load<Shader>("Shaders/Hidden-UI-Default (RT)");
        if (shader == null)
        {
            Debug.LogError("No 'Hidden/UI/Default (RenderTexture)' shader found. GraphicRenderTexture is not available.");
        }
        defaultMaterialForRT = new Material(shader);
        defaultMaterialForRT.hideFlags = HideFlags.HideAndDontSave;

        graphics = new List<Graphic>();
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void RenderGraphicNow(RenderTexture rt, RectTransform target)
    {
        RenderGraphicNow(rt, target, Color.clear, true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void RenderGraphicNow(RenderTexture rt, RectTransform target, Color clearColor)
    {
        RenderGraphicNow(rt, target, clearColor, true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void RenderGraphicNow(RenderTexture rt, RectTransform target, Color clearColor, bool clear)
    {
        // Nothing is logged here because the static constructor already reported the failure.
        if (workerMesh == null || defaultMaterialForRT == null)
        {
            // 초기화 실패
            return;
        }

        if (rt == null || target == null)
        {
            Debug.LogWarning("texture or target is null.");
            return;
        }

        // GetComponentsInChildren below skips inactive objects, so an inactive target is switched
        // on for the draw and switched back off at the end.
        bool active = target.GetActiveSelf();
        if (!active)
            target.SetActive(true);


        Graphics.SetRenderTarget(rt);
        if (clear)
            GL.Clear(true, true, clearColor);


        GL.PushMatrix();

        Rect rect = target.rect;
        // Maps the target's local rect onto the whole texture, for example a rect spanning x from
        // -50 to 50 puts -50 at the left edge and 50 at the right edge.
        GL.LoadPixelMatrix(rect.x, rect.xMax, rect.y, rect.yMax);

        Camera camera = Camera.current;
        // Without a current camera, for example outside rendering callbacks, no camera transform
        // is applied.
        Matrix4x4 matrixCamera = camera != null ? Matrix4x4.TRS(camera.transform.position, camera.transform.rotation, Vector3.one) : Matrix4x4.identity;

        target.GetComponentsInChildren(graphics);
        foreach (Graphic graphic in graphics)
        {
            // Only descendants are drawn, and the target's own Graphic is left out.
            if (graphic.transform == target)
                continue;

            // Marking vertices dirty makes Rebuild(PreRender) regenerate this graphic's geometry
            // right now.
            graphic.SetVerticesDirty();
            graphic.Rebuild(CanvasUpdate.PreRender);

            Material mat = graphic.materialForRendering;
            // The stock UI material is swapped for the material built on the render-texture
            // shader.
            if (mat == Graphic.defaultGraphicMaterial)
                mat = defaultMaterialForRT;

            // Each graphic gets its own copy, so setting _RT and the values below never changes
            // the shared material; the copy is destroyed after drawing.
            Material matRT = new Material(mat);
            matRT.CopyPropertiesFromMaterial(mat);
            matRT.SetFloat("_RT", 1);

            // The parent is never null here, since every graphic other than the target lies under
            // it. Effects under a parent named "FxRoot" with a non-default blend mode also get
            // _RTMode set to 1.
            if (graphic.transform.parent.name == "FxRoot")
            {
                UIEffect fx = graphic.transform.GetComponent<UIEffect>();
                if (fx != null && fx.BlendMode != EvtaRel.Data.BlendMode.Default)
                {
                    matRT.SetFloat("_RTMode", 1);
                }
            }

            // The cast requires mainTexture to be a Texture2D. Alpha8 textures get white added to
            // RGB so that only their alpha shapes the result.
            Texture2D tex = (Texture2D)graphic.mainTexture;
            matRT.SetTexture("_MainTex", tex);
            matRT.SetColor("_TextureSampleAdd", tex.format != TextureFormat.Alpha8 ? Color.clear : new Color(1, 1, 1, 0));

            Rect rectGraphic = ((RectTransform)graphic.transform).rect;
            // The clip rect is widened by the graphic's own size on every side so clipping never
            // cuts it, for example x from -50 to 50 becomes -150 to 150.
            matRT.SetVector("_ClipRect", new Vector4(rectGraphic.x - rectGraphic.width, rectGraphic.y - rectGraphic.height, rectGraphic.xMax + rectGraphic.width, rectGraphic.yMax + rectGraphic.height));

            for (int i = 0; i < matRT.passCount; ++i)
            {
                if (matRT.SetPass(i))
                    Graphics.DrawMeshNow(workerMesh, matrixCamera *  target.worldToLocalMatrix * graphic.transform.localToWorldMatrix);
            }

            // Destroy is not allowed outside play mode, so edit mode uses DestroyImmediate.
            if (Application.isEditor && !Application.isPlaying)
                Object.DestroyImmediate(matRT);
            else
                Object.Destroy(matRT);
        }

        GL.PopMatrix();

        if (!active)
        {
            target.SetActive(false);
        }
    }
}
