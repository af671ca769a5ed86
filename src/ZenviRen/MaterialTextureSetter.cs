/*
 * On enable, takes the renderer's first non-null shared material and sets MainTex on it.
 * ApplyMainTexture ignores null textures and applies only when Filter is None or matches the given
 * source.
 */
using UnityEngine;

namespace ZenviRen
{
	public partial class MaterialTextureSetter : MonoBehaviour
	{
		private void OnEnable ()
		{
			Renderer renderer = this.GetComponent<Renderer>();
			if (renderer != null)
			{
				Material[] sharedMaterials = renderer.sharedMaterials;

				for (int i = 0; i < sharedMaterials.Length; i++)
				{
					var mat = sharedMaterials[i];
					if (mat != null)
					{
						this.localMaterial = mat;
						break;
					}
				}
			}

			this.ApplyMainTexture(this.MainTex);
		}

		public void ApplyMainTexture (
			Texture texture,
			TextureSoruce textureSource = TextureSoruce.None
		)
		{
			if (texture == null || this.localMaterial == null)
			{
				return;
			}

			if (this.Filter == TextureSoruce.None || this.Filter == textureSource)
			{
				// This is a shared material, so every renderer using it changes.
				this.localMaterial.mainTexture = texture;
			}
		}
	}
}
