/*
 * Gives the cut-in its image, assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
    public partial class CutIn
    {
        [SerializeField] private Image image;
    }
}
