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
        None
    }
}
