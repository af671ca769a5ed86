using Melvezo;
using UnityEngine;

public partial class SoundSceneController
{
    /// <summary>
    /// The root of the sound scene's objects.
    /// </summary>
    [SceneObject("SoundRoot")]
    private GameObject soundRoot;
}
