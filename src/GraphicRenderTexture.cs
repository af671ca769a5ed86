/*
 * Shows a RawImage on this object whose texture is a temporary RenderTexture, filled with the
 * child graphics of a target RectTransform through GraphicRenderTextureHelper. The texture's pixel
 * size follows the target rect scaled by quality. The private RenderTexture getter creates the
 * texture lazily from image.texture. RenderNow releases the texture when its size no longer
 * matches, so the getter's next access allocates one at the new size. OnEnable makes sure the
 * RawImage exists, and OnDestroy hands the temporary texture back.
 */
using System;
using System.Runtime.CompilerServices;
using Melvezo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


[ExecuteInEditMode]
public class GraphicRenderTexture : UIBehaviour
{
    //
    // 필드
    //

    [SerializeField] RawImage image;
    [SerializeField] RectTransform target;
    /// <summary>
    /// Scales the target rect to texture pixels, for example a 300x200 rect at 0.5 gives 150x100
    /// after RoundToInt.
    /// </summary>
    [SerializeField] [Range(0f, 1f)] float quality = 1f;

    //
    // 프로퍼티
    //

    int RenderWidth
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            if (target)
                return Mathf.RoundToInt(target.rect.width * quality);
            // With no target, the size falls back to 1 pixel so GetTemporary still receives a
            // valid size.
            return 1;
        }
    }

    int RenderHeight
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            if (target)
                return Mathf.RoundToInt(target.rect.height * quality);
            return 1;
        }
    }
    
    RenderTexture RenderTexture
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            // The cast yields null when the image shows nothing or a non-RenderTexture texture,
            // and in both cases a temporary texture takes its place.
            RenderTexture rt = image.texture as RenderTexture;

            if (rt == null)
            {
                rt = RenderTexture.GetTemporary(RenderWidth, RenderHeight, 24);
                rt.name = "(Runtime) Graphic Render Texture";
                // DontSave keeps this runtime texture from being written into the saved scene.
                rt.hideFlags = HideFlags.DontSave;
                image.texture = rt;
            }

            return rt;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            image.texture = value;
        }
    }
    
    public RectTransform Target
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => target;
        [MethodImpl(MethodImplOptions.NoInlining)]
        set => target = value;
    }

    //
    // 메시지
    //

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnEnable()
    {
        base.OnEnable();

        InitImage();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnDestroy()
    {
        base.OnDestroy();

        CleanupRenderTexture();
    }
    
    //
    // 함수
    //

    #region Odin

    [MethodImpl(MethodImplOptions.NoInlining)]
    [Sirenix.OdinInspector.Button]
    public void RenderNow()
    {
        if (target == null)
            return;

        // Each RenderTexture access reads image.texture again. If the target's width grows from
        // 100 to 120, the mismatch releases the 100-wide texture, and the access inside the call
        // below allocates a 120-wide one.
        if (RenderTexture.width != RenderWidth ||
            RenderTexture.height != RenderHeight)
        {
            // 바뀌면 새로 생성하기 때문에 힙할당 발생.
            CleanupRenderTexture();
        }

        GraphicRenderTextureHelper.RenderGraphicNow(RenderTexture, target);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RenderNow(Color clearColor, bool clear)
    {
        if (target == null)
            return;

        if (RenderTexture.width != RenderWidth ||
            RenderTexture.height != RenderHeight)
        {
            // 바뀌면 새로 생성하기 때문에 힙할당 발생.
            CleanupRenderTexture();
        }

        GraphicRenderTextureHelper.RenderGraphicNow(RenderTexture, target, clearColor, clear);
    }

    #endregion


    [MethodImpl(MethodImplOptions.NoInlining)]
    void InitImage()
    {
        // The image is reassigned when it is missing or sits on another object, so the texture is
        // always shown on this object.
        if (image == null || image.transform != transform)
        {
            image = this.GetOrAddComponent<RawImage>();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void CleanupRenderTexture()
    {
        // Only a RenderTexture currently shown by the image is released, and a non-RenderTexture
        // texture is left alone.
        RenderTexture rt = image.texture as RenderTexture;
        if (rt)
        {
            RenderTexture.ReleaseTemporary(rt);
            // Clearing the image texture makes the next getter access allocate a fresh texture,
            // instead of reusing the released one.
            RenderTexture = null;
        }
    }
}
