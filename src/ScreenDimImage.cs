using UnityEngine;
using UnityEngine.UI;

namespace Manager
{
    /// <summary>
    /// A full-screen dim drawn by its own overlay canvas at the given sorting order, so that what
    /// sorts above it stays lit. Made in code; DestroySelf removes it.
    /// </summary>
    public class ScreenDimImage
    {
        public GameObject GameObject { get; private set; }
        public Image ImageComponent { get; private set; }

        public ScreenDimImage(string gameObjectName, int sortingOrder, Vector2 referenceResolution, Color dimColor)
        {
            GameObject = new GameObject(gameObjectName, typeof(RectTransform));

            var canvas = GameObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.overrideSorting = true;
            canvas.sortingOrder = sortingOrder;

            var scaler = GameObject.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = referenceResolution;

            var imageObject = new GameObject("Dim", typeof(RectTransform));
            imageObject.transform.SetParent(GameObject.transform, false);
            ImageComponent = imageObject.AddComponent<Image>();
            ImageComponent.color = dimColor;

            // Stretched over the whole canvas.
            RectTransform rect = ImageComponent.rectTransform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
        }

        public void DestroySelf()
        {
            if (GameObject != null)
                Object.Destroy(GameObject);
            GameObject = null;
            ImageComponent = null;
        }
    }
}
