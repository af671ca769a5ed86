using UnityEngine;

namespace ZenviRen
{
	public partial class MaterialTextureSetter
	{
		/// <summary>
		/// Where a texture handed to ApplyMainTexture comes from.
		/// </summary>
		public enum TextureSoruce
		{
			None,
			LeaderImage,
		}

		/// <summary>
		/// Texture applied when the object is enabled.
		/// </summary>
		[SerializeField] private Texture MainTex;
		/// <summary>
		/// Only textures from this source are applied; None takes any.
		/// </summary>
		[SerializeField] private TextureSoruce Filter = TextureSoruce.None;

		private Material localMaterial;
	}
}
