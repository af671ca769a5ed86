using UnityEngine;

public partial class MaskedImage
{
	[SerializeField] private Texture2D maskTexture;
	[SerializeField] private Texture2D additiveMaskTexture;
	/// <summary>
	/// A 1x1 clear texture, made on first use, that stands in for a missing additive mask.
	/// </summary>
	private static Texture2D transparentTexture;
}
