/*
 * Edit-mode UI component that keeps serialized Image and RemapImage targets and caches the Image
 * and RemapImage on its own GameObject in Awake.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    [ExecuteInEditMode]
    public class ImageSynchronization : UIBehaviour
    {
        [SerializeField]
        private Image targetImage;

        [SerializeField]
        private RemapImage targetRemap;

        private Image image;

        private RemapImage remap;

        protected override void Awake()
        {
            base.Awake();

            // GetComponent gives null when the component is absent, so either cached field may be
            // null.
            image = GetComponent<Image>();

            remap = GetComponent<RemapImage>();
        }
    }
}
