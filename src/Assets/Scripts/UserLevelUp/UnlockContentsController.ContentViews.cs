using UnityEngine;

namespace Assets.Scripts.UserLevelUp
{
    internal partial class UnlockContentsController
    {
        /// <summary>
        /// The ribbon that shows the unlocked contents; hidden when there are none.
        /// </summary>
        [SerializeField]
        private GameObject contentRibbon;

        /// <summary>
        /// Scroll view content that holds one text per unlocked content.
        /// </summary>
        [SerializeField]
        private Transform viewportContent;

        /// <summary>
        /// Inactive template of a content text (a Text component).
        /// </summary>
        [SerializeField]
        private GameObject contentTextPrefap;
    }
}
