using UnityEngine;

public partial class ValueTextUpdater
{
    /// <summary>
    /// Color of the text while a changed value is shown.
    /// </summary>
    [SerializeField] private Color diffColor = Color.green;
}
