/*
 * Swaps the UI/Default material of an Image for a private normal-mapped material and drives its
 * light direction. Enabling caches shader property IDs, creates the material copy and copies
 * color, stencil and mask settings from the image's own material. It also registers SyncMaterial
 * so later material changes are copied again. When the image builds its render material it calls
 * GetModifiedMaterial, which fills in the sprite and normal textures. Update sets the light
 * direction each frame from accelerometer events, or from a circling direction when there are
 * none.
 */
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// Attach a UI image with a normal map texture.
    /// </summary>
    [RequireComponent(typeof(Image))] 
    [ExecuteInEditMode]
    public partial class UIImageWithNormalMap : MonoBehaviour, IMaterialModifier
    {
        [SerializeField] private Sprite normalMapSprite;
        /// <summary>
        /// Per-component material returned from GetModifiedMaterial; Update writes the light
        /// direction straight into it.
        /// </summary>
        private Material replacingMaterial;
        private int spMainTex;
        private int spNormalTex;
        private int spLightDirection;

        /// <summary>
        /// Set material dirty.
        /// </summary>
        private void SetMaterialDirty()
        {
            // Each component keeps its own copy of the bundle material, created only when unset.
            if (this.replacingMaterial == null)
            {
                this.replacingMaterial = new Material(BundleResources.Load<Material>("Materials/UI_Default_Normal"));
            }
            this.GetComponent<Image>().SetMaterialDirty();
        }

        /// <summary>
        /// Called when enabled.
        /// </summary>
        [UnityHandler]
        private void OnEnable()
        {
            // The IDs are cached once per enable and used by the texture and vector setters below.
            this.spMainTex = Shader.PropertyToID("_MainTex");
            this.spNormalTex = Shader.PropertyToID("_NormalTex");
            this.spLightDirection = Shader.PropertyToID("_LightDirection");

            if (this.replacingMaterial == null)
            {
                this.replacingMaterial = new Material(BundleResources.Load<Material>("Materials/UI_Default_Normal"));
            }
            this.SyncMaterial();
            this.SetMaterialDirty();
            // Registered after the first sync so that later dirty notifications from the image
            // keep the copied settings current.
            this.GetComponent<Image>().RegisterDirtyMaterialCallback(this.SyncMaterial);
        }

        /// <summary>
        /// Called when disabled.
        /// </summary>
        [UnityHandler]
        private void OnDisable()
        {
            this.GetComponent<Image>().UnregisterDirtyMaterialCallback(this.SyncMaterial);
            // Marking the image dirty after unregistering makes it rebuild its rendering material
            // once this component is disabled.
            this.SetMaterialDirty();
        }

        /// <summary>
        /// Synchronize its material to base material.
        /// </summary>
        private void SyncMaterial()
        {
            Material baseMat = this.GetComponent<Image>().material;
            // ReferenceEquals checks for a true null reference, bypassing Unity's overloaded
            // equality, before falling back to the default material.
            if (object.ReferenceEquals(baseMat, null))
            {
                baseMat = this.GetComponent<Image>().defaultMaterial;
            }

            // Only color, stencil, color-mask and alpha-clip values are copied here; textures are
            // set on each call to GetModifiedMaterial.
            this.replacingMaterial.SetColor("_Color", baseMat.GetColor("_Color"));
            this.replacingMaterial.SetFloat("_StencilComp", baseMat.GetFloat("_StencilComp"));
            this.replacingMaterial.SetFloat("_Stencil", baseMat.GetFloat("_Stencil"));
            this.replacingMaterial.SetFloat("_StencilOp", baseMat.GetFloat("_StencilOp"));
            this.replacingMaterial.SetFloat("_StencilWriteMask", baseMat.GetFloat("_StencilWriteMask"));
            this.replacingMaterial.SetFloat("_StencilReadMask", baseMat.GetFloat("_StencilReadMask"));
            this.replacingMaterial.SetFloat("_ColorMask", baseMat.GetFloat("_ColorMask"));
            this.replacingMaterial.SetFloat("_UseUIAlphaClip", baseMat.GetFloat("_UseUIAlphaClip"));
        }
        
        /// <summary>
        /// Get modified material.
        /// </summary>
        public Material GetModifiedMaterial(Material baseMaterial)
        {
            const string uiDefault = "UI/Default";
            // A material with any other shader is returned unchanged.
            if (baseMaterial.shader.name != uiDefault)
            {
                return baseMaterial;
            }

            this.replacingMaterial.SetTexture(this.spMainTex, baseMaterial.GetTexture(this.spMainTex));
            // With no normal map sprite, the normal texture is cleared rather than left over from
            // an earlier sprite.
            this.replacingMaterial.SetTexture(this.spNormalTex, this.normalMapSprite == null ? null : this.normalMapSprite.texture);
            
            return this.replacingMaterial;
        }

        /// <summary>
        /// Update is called once per frame.
        /// </summary>
        [UnityHandler]
        private void Update()
        {
            Vector3 current = Vector3.zero;
            int count = Input.accelerationEventCount;
            for (int i = 0; i < count; i++)
            {
                AccelerationEvent evt = Input.GetAccelerationEvent(i);
                // Summing acceleration times each event's duration gives the frame's velocity
                // change; for example, two events of (0, -1, 0) over 0.01 s each give (0, -0.02,
                // 0).
                current += evt.acceleration * evt.deltaTime;
            }
            if ((count > 0) && (current.sqrMagnitude > 0.0f))
            {
                // The light points opposite the accumulated change, so (0, -0.02, 0) becomes (0,
                // 0.02, 0); the vector is not normalized.
                this.replacingMaterial.SetVector(this.spLightDirection, -current);
            }
            else
            {
                // With no usable events, the light circles in the XY plane once every 2π seconds
                // of real time with a fixed z of 1, normalized; at t = 0 it is about (0.71, 0,
                // 0.71).
                this.replacingMaterial.SetVector(this.spLightDirection, new Vector3(Mathf.Cos(Time.realtimeSinceStartup), Mathf.Sin(Time.realtimeSinceStartup), 1.0f).normalized);
            }
        }
    }
}
