/*
 * Pushes one sprite onto targets assigned in the inspector. Images take it as their sprite, while
 * UiParticles and Renderers take its texture as their main texture. Null entries in any array are
 * skipped.
 */
using UiParticles;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.DuelScene;
using AB = ZenviRen.AssetBundle.AssetBundleManager;

namespace ZenviRen.Presentation {
  internal partial class MainTextureTargetContainer : MonoBehaviour {
    public Image[] ImageTargets = new Image[0];
    public UiParticles.UiParticles[] UiParticleTargets = new UiParticles.UiParticles[0];
    public Renderer[] Renderers = new Renderer[0];

    public void Apply(Sprite sprite) {
      foreach (var image in ImageTargets) {
        if (image != null)
          image.sprite = sprite;
      }

      foreach (var p in UiParticleTargets) {
        if (p == null)
          continue;

        // The material is copied before the texture is set, so the change lands on this target's
        // own material instance.
        p.material = new Material(p.material);
        p.material.mainTexture = sprite.texture;
      }

      foreach (var r in Renderers) {
        if (r == null)
          continue;

        r.material = new Material(r.material);
        r.material.mainTexture = sprite.texture;
      }
    }
    public void ApplyBillboardImage(Character character) {
      if (character == null)
        return;

      // Loads the sprite stored under "billboard" for the character's card name through the asset
      // bundle manager. A null character does nothing.
      Apply(AB.LoadCardAsset<Sprite>(character.Card.Name, "billboard"));
    }
  }
}
