using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// Enable, Disable or Hide a feature; None means not set.
    /// </summary>
    [SerializeField]
    public enum FeatureOption
    {
        Enable,
        Disable,
        Hide,
        None,

        // Other names the game code uses for the same options.
        On = Enable,
        FeatureON = Enable,
        Enabled = Enable,
        Off = Disable,
        Disabled = Disable,
    }
}
