using UnityEngine;

public partial class ResolutionAdjuster
{
    /// <summary>
    /// The canvas rect whose size this panel is scaled to cover.
    /// </summary>
    [SerializeField] private RectTransform RootRect;
}
