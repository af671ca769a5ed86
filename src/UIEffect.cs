/*
 * Applies a shared material to the MaskableGraphic on this object, setting blend factors and an
 * optional gradient-ramp grayscale. Every property setter and the graphic's dirty-material
 * callback lead to SetMaterial, which asks GetCachedMaterial for a material keyed by blend mode,
 * grayscale flag, ramp and strength, and builds and caches one from the loaded shader on a miss.
 * Ramp textures have their own static cache, keyed by the gradient's mode and color keys. The
 * caches are static, so every instance with equal settings gets the same Material object, and
 * anything written to it reaches all of them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using EvtaRel.Data;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using BlendOp = UnityEngine.Rendering.BlendOp;
using RenderBlendMode = UnityEngine.Rendering.BlendMode;

[ExecuteInEditMode]
public class UIEffect : UIBehaviour {
    [SerializeField]
    UnityEngine.UI.MaskableGraphic graphic;

    [SerializeField]
    private BlendMode blendMode = BlendMode.Default;

    [SerializeField, LineHeader("Grayscale")]
    private bool useGrayscale;

    /// <summary>
    /// The ramp color for the desaturation.
    /// </summary>
    [SerializeField]
    private Gradient grayscaleRamp;

    /// <summary>
    /// Desaturating strength.
    /// </summary>
    [SerializeField, Range(0, 1)]
    float grayscaleStrength = 1;

    public BlendMode BlendMode {
        get => blendMode;
        set {
            // Skips SetMaterial when the mode has not changed.
            if (blendMode == value) return;
            blendMode = value;
            SetMaterial();
        }
    }

    public bool UseGrayscale {
        get => useGrayscale;
        set {
            useGrayscale = value;
            SetMaterial();
        }
    }

    public Gradient GrayscaleRamp {
        get => grayscaleRamp;
        set {
            grayscaleRamp = value;
            // Ramp and strength only change the cache key and material while grayscale is on, so
            // the material is only reselected then.
            if (useGrayscale) {
                SetMaterial();
            }
        }
    }

    public float GrayscaleStrength {
        get => grayscaleStrength;
        set {
            // Values are clamped to 0..1, so 1.5 is stored as 1.
            grayscaleStrength = Mathf.Clamp01(value);
            if (useGrayscale) {
                SetMaterial();
            }
        }
    }

    protected override void OnEnable() {
        base.OnEnable();
        InitGraphic();
        // After this, any material-dirty notification from the graphic reruns SetMaterial.
        graphic.RegisterDirtyMaterialCallback(SetMaterial);
        SetMaterial();
    }

    protected override void OnDisable() {
        base.OnDisable();
        graphic.UnregisterDirtyMaterialCallback(SetMaterial);
        // Cached materials stay in the static cache after the graphic stops using them.
        graphic.material = null;
    }

    void InitGraphic() {
        // The graphic is fetched again when it is unset or when the serialized one is on another
        // object, so the effect targets its own object.
        if (graphic == null || graphic.transform != transform) {
            graphic = this.GetOrAddComponent<UnityEngine.UI.MaskableGraphic>();
        }
    }

    void SetMaterial() {
        if (!graphic) {
            InitGraphic();
        }
        // Assigning graphic.material marks the material dirty, which would call SetMaterial again.
        // The callback is removed for the update and added back at the end.
        graphic.UnregisterDirtyMaterialCallback(SetMaterial);
        // This can be null when the shader fails to load.
        graphic.material = GetCachedMaterial(blendMode, useGrayscale, grayscaleRamp, grayscaleStrength);
        GraphicEx.SetMaterialDirty(graphic);
        graphic.RegisterDirtyMaterialCallback(SetMaterial);
    }

    //--- Material ---
    static Dictionary<string, Material> materialCache;
    static Dictionary<string, Texture2D> rampCache;

    static UIEffect() {
        materialCache = new Dictionary<string, Material>();
        rampCache = new Dictionary<string, Texture2D>();
        keyBuilder = new StringBuilder();
    }

    static Material GetCachedMaterial(BlendMode blendMode, bool grayscale, Gradient ramp, float strength) {
        var key = GetKey(blendMode, grayscale, ramp, strength);
        Material material;
        if (materialCache.TryGetValue(key, out material)) return material;

        var shader = BundleResources.Load<Shader>("Shaders/UI-Effect");
        if (shader == null) {
            Debug.LogError("Shader not found - Shaders/UI-Effect");
            // Nothing is cached on failure, so the next call tries the load again.
            return null;
        }

        material = new Material(shader);
        // DontSave keeps this runtime material out of saved scenes and assets.
        material.hideFlags = HideFlags.DontSave;
        SetBlendMode(material, blendMode);
        if (grayscale) {
            SetGrayscale(material, ramp, strength);
        }
        materialCache.Add(key, material);
        return material;
    }

    /// <summary>
    /// Writes the blend op and the color and alpha factors into shader properties. For example,
    /// Multiply gives color = src*dst + dst*(1-srcAlpha) and alpha = dst alpha, and Lighten takes
    /// the per-channel max of src and dst.
    /// </summary>
    static void SetBlendMode(Material material, BlendMode blendMode) {
        BlendOp op;
        RenderBlendMode mode, modeA, dstFac, dstFacA;
        switch (blendMode) {
            case BlendMode.Multiply:
                op = BlendOp.Add;
                mode = RenderBlendMode.DstColor;
                dstFac = RenderBlendMode.OneMinusSrcAlpha;
                modeA = RenderBlendMode.Zero;
                dstFacA = RenderBlendMode.One;
                break;
            case BlendMode.Screen:
                op = BlendOp.Add;
                mode = RenderBlendMode.OneMinusDstColor;
                dstFac = RenderBlendMode.One;
                modeA = RenderBlendMode.One;
                dstFacA = RenderBlendMode.One;
                break;
            case BlendMode.Lighten:
                op = BlendOp.Max;
                mode = RenderBlendMode.One;
                dstFac = RenderBlendMode.One;
                modeA = RenderBlendMode.One;
                dstFacA = RenderBlendMode.One;
                break;
            case BlendMode.Additive:
                op = BlendOp.Add;
                mode = RenderBlendMode.One;
                dstFac = RenderBlendMode.One;
                modeA = RenderBlendMode.Zero;
                dstFacA = RenderBlendMode.One;
                break;
            case BlendMode.Default:
                op = BlendOp.Add;
                mode = RenderBlendMode.One;
                dstFac = RenderBlendMode.OneMinusSrcAlpha;
                modeA = RenderBlendMode.One;
                dstFacA = RenderBlendMode.One;
                break;
            default:
                // A value outside the enum, such as a cast integer, throws here.
                throw new ArgumentOutOfRangeException(nameof(blendMode), blendMode, null);
        }

        material.SetInt("_BlendOp", (int) op);
        material.SetInt("_SrcBlend", (int) mode);
        material.SetInt("_DstBlend", (int) dstFac);
        material.SetInt("_SrcBlendA", (int) modeA);
        material.SetInt("_DstBlendA", (int) dstFacA);
    }

    static void SetGrayscale(Material material, Gradient ramp, float strength) {
        // A null ramp leaves the grayscale keyword and properties unset.
        if (ramp == null) return;
        var key = GetRampKey(ramp);
        Texture2D texture;
        if (!rampCache.TryGetValue(key, out texture)) {
            // Builds a 256x1 ramp with no mipmaps. Clamp keeps samples at the ends from wrapping.
            texture = new Texture2D(256, 1, TextureFormat.RGB24, false);
            texture.hideFlags = HideFlags.DontSave;
            texture.wrapMode = TextureWrapMode.Clamp;

            var colors = texture.GetPixels();
            // div is 255, so pixel 0 samples t=0, pixel 255 samples t=1 and pixel 128 samples
            // about 0.502.
            float div = colors.Length - 1;
            for (int i = 0; i < colors.Length; i++) {
                colors[i] = ramp.Evaluate(i / div);
            }
            texture.SetPixels(colors);
            texture.Apply(false);
            rampCache.Add(key, texture);
        }

        material.SetFloat("_UseUIGrayscale", 1f);
        material.EnableKeyword("UI_GRAYSCALE");
        material.SetTexture("_RampTex", texture);
        material.SetFloat("_GrayscaleStrength", strength);
    }

    static StringBuilder keyBuilder;

    /// <summary>
    /// Builds keys such as "Multiply" without grayscale, or "Multiply:&lt;rampKey&gt;:0.5" with it.
    /// GetRampKey runs first and its string is taken before the shared builder is reset, because
    /// both methods use keyBuilder.
    /// </summary>
    static string GetKey(BlendMode mode, bool grayscale, Gradient ramp, float strength) {
        var rampKey = GetRampKey(ramp);
        keyBuilder.Length = 0;
        keyBuilder.Append(mode);
        if (grayscale) {
            // A null ramp gives an empty ramp key, so the key is just mode and strength, e.g.
            // "Default:1".
            if (rampKey.IsNullOrEmpty()) {
                keyBuilder.Append(":");
                keyBuilder.Append(strength);
            } else {
                keyBuilder.Append(":");
                keyBuilder.Append(rampKey);
                keyBuilder.Append(":");
                keyBuilder.Append(strength);
            }
        }
        return keyBuilder.ToString();
    }

    /// <summary>
    /// Only the mode and the color keys go into the key. Alpha keys are left out, and the RGB24
    /// ramp texture stores no alpha anyway.
    /// </summary>
    static string GetRampKey(Gradient ramp) {
        if (ramp == null) return string.Empty;
        keyBuilder.Length = 0;
        keyBuilder.Append(ramp.mode);
        for (int i = 0; i < ramp.colorKeys.Length; i++) {
            keyBuilder.Append(":");
            keyBuilder.Append(ramp.colorKeys[i].time);
            keyBuilder.Append("=");
            keyBuilder.Append(ramp.colorKeys[i].color);
        }
        return keyBuilder.ToString();
    }
}
