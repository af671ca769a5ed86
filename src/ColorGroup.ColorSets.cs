/*
 * Keeps named color sets, each pairing one color with the UI graphics it targets, plus the name of
 * the chosen set, all serialized for the Unity inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class ColorGroup
{
    public partial class ColorSet
    {
        [SerializeField] private string name;
        [SerializeField] private Color color = Color.white;
        [SerializeField] private Graphic[] targets;

        /// <summary>
        /// The set is chosen by this name (ColorGroup.CurrentSet).
        /// </summary>
        public string Name { get => name; set => name = value; }
    }

    /// <summary>
    /// Starts as an empty array rather than null, so the sets can be looped over before any are
    /// added.
    /// </summary>
    [SerializeField] private ColorSet[] colorSets = new ColorSet[0];
    [SerializeField] private string currentSet;
}
