using UnityEngine;

public partial class SplashLoader
{
    /// <summary>
    /// The start scene's root canvas; hidden in Awake, shown again on frame 2.
    /// </summary>
    GameObject startSceneCanvas;

    /// <summary>
    /// Frames since the loader came alive; Update hands over to FirstAwake at 15.
    /// </summary>
    int frameNum;
}
