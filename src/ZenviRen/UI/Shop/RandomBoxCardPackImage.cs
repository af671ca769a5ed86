/*
 * Creates and owns a standalone UI image showing a random box's card pack. The constructor builds
 * the GameObject with a RectTransform and an Image, resolves the image path from the box data
 * through RandomBoxCardPackImagePath, and loads the sprite from bundle resources. Callers then
 * place it with SetParent, size it and toggle it, and finish with DestroySelf, which removes the
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Data;
using IxmeZa;
using Melvezo;

namespace ZenviRen.UI.Shop
{
    public partial class RandomBoxCardPackImage
    {
        private GameObject imageGameObject;
        public Image ImageComponent { get; private set; }

        private RandomBoxCardPackData randomBoxData;

        /// <summary>
        /// Makes a UI object of that name with an Image showing the pack's image; SetParent places it.
        /// </summary>
        public RandomBoxCardPackImage(string name, RandomBoxCardPackData randomBoxData)
        {
            this.randomBoxData = randomBoxData;
            imageGameObject = new GameObject(name, typeof(RectTransform), typeof(Image));
            ImageComponent = imageGameObject.GetComponent<Image>();
            SetCardPackImage();
        }

        private void SetCardPackImage()
        {
            RandomBoxCardPackImagePath imagePath = new RandomBoxCardPackImagePath(randomBoxData);

            ImageComponent.sprite = BundleResources.Load<Sprite>(imagePath.ImagePath);
        }

        public void SetParent(Transform parent)
        {
            // worldPositionStays false keeps the local position, rotation and scale, so the image
            // follows the parent's layout instead of keeping its world placement.
            imageGameObject.transform.SetParent(parent, false);
        }

        public void Show()
        {
            ImageComponent.SetActive(true);
        }

        public void Hide()
        {
            ImageComponent.SetActive(false);
        }

        public virtual void DestroySelf()
        {
            Object.Destroy(imageGameObject);
            // After this call Show, Hide and SetSize have no Image to act on, so DestroySelf must
            // be the last call.
            ImageComponent = null;
        }

        public void SetSize(float width, float height)
        {
            SetSize(new Vector2(width, height));
        }

        public void SetSize(Vector2 size)
        {
            // A new RectTransform has both anchors at the centre, so sizeDelta is the full width
            // and height unless the anchors are changed.
            ImageComponent.rectTransform.sizeDelta = size;
        }
    }
}
