using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
    /// <summary>
    /// The parts of the narration box prefab and the positions it slides between.
    /// </summary>
    public partial class NarrationBox
    {
        [SerializeField] private Text text;
        [SerializeField] private RectTransform textRectTransform;
        [SerializeField] private Image boxColor;
        [SerializeField] private ContentSizeAdjuster sizeAdjuster;

        private Vector3 templatePosition;
        private Vector3 offscreenPosition;
    }
}
