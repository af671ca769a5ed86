/*
 * Base for mesh effects that expose a settable Offset and Scale vector.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class ResizableImage : BaseMeshEffect
{
	public abstract Vector2 Offset { get; set; }

	public abstract Vector2 Scale { get; set; }
}
