using UnityEngine;

public partial class CameraConfigHelper
{
    /// <summary>
    /// The camera on this object, looked up when first needed.
    /// </summary>
    private Camera targetCamera;
}
