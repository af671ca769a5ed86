using UnityEngine;

public partial class CardViewImageRenderModule
{
	/// <summary>
	/// The off-screen canvas the card prefabs are rendered under.
	/// </summary>
	GameObject canvas;
	GameObject handCardPrefab;
	GameObject compactCardPrefab;
}
