/*
 * Gives both portrait images a material on enable, preferring ImageMaterial and otherwise loading
 * one from the bundle path. It places the current image using per-card offset data looked up by
 * asset bundle name.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace ZenviRen.AssetBundle.DownloadPresentation {
    public partial class SwappableIllustPortrait : SwappablePortrait {
        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnEnable() {
            base.OnEnable();

            if(ImageMaterial != null) {
                currentPortraitImage.Material = ImageMaterial;
                prevPortraitImage.Material = ImageMaterial;
            }
            else {
                // Any exception from the bundle load ends OnEnable quietly, and the images keep
                // whatever material they already had.
                try {
                    Material defaultMaterial = IxmeZa.BundleResources.Load<Material>(defaultPortraitImageMaterialPath);

                    if (defaultMaterial != null) {
                        currentPortraitImage.Material = defaultMaterial;
                        prevPortraitImage.Material = defaultMaterial;
                    }
                }
                catch {
                    return;
                }
                
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ReposeCurrentImage() {
            float textureScale = 1.0f;
            // Normalizes the sprite to the reference height. Example: a baseTextureSize.y of 1024
            // with a 2048-high texture gives 0.5. Without a sprite, the scale stays 1.
            if (currentPortraitImage.Sprite != null) textureScale = baseTextureSize.y / currentPortraitImage.Sprite.texture.height;
            CardOffsetSetterTransform offsetData = this.CardOffsetSetter.GetOffsetDataByCardAssetBundleName(currentPortraitImage.CardAssetBundleName).Transform;
            
            // The stored offset is scaled by Scale and negated before it is applied.
            Vector2 offset = offsetData.Offset * Scale * -1;
            float imageScale = offsetData.Scale * Scale * textureScale;
            // Reverse mirrors the image horizontally by negating only the x scale.
            Vector2 mirroredScale = new Vector2(offsetData.Reverse ? -imageScale : imageScale, imageScale);
            Quaternion rotation = Quaternion.Euler(0, 0, -offsetData.Rotation);

            currentPortraitImage.Rotation = rotation;
            currentPortraitImage.ResizeWith(offset, mirroredScale);
        }
    }
}
