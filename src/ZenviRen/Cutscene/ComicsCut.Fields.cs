using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene {
    public partial class ComicsCut {
        private RectTransform rectTransform;
        /// <summary>
        /// The black overlay made in Awake.
        /// </summary>
        private Image image;
    }
}
