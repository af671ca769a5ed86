/*
 * Builds a UI canvas GameObject parented under a given camera so images can be shown in that
 * camera's screen space. The constructor creates the object with Canvas and CanvasScaler
 * components, parents it to the camera, then fetches both components and configures them from the
 * sorting order and reference resolution it was given. DestroySelf destroys the object and drops
 * the component and camera references.
 */
using UnityEngine;
using UnityEngine.UI;


namespace ZenviRen.Presentation
{
    internal class ImageContainerOnCamera
    {
        public GameObject ImageContainerGameObject { get; private set; }


        /// 건들지 말것 ///////////////////////////////////////////////////////
        private Camera bindedCamera;
        private Canvas imageContainerCanvas;
        private CanvasScaler imageContainerCanvasScaler;

        /// <summary>
        /// Both defaults are overwritten by the constructor before the canvas and scaler are
        /// configured, so they never reach the components.
        /// </summary>
        private Vector2 screenResolution = new Vector2(720, 1024);
        private int imageContainerCanvasSortingOrder = 200;

        public ImageContainerOnCamera(string nameOfGameObjectToBeContained, Camera camera, int sortingOrder, Vector2 resolution)
        {
            bindedCamera = camera;
            imageContainerCanvasSortingOrder = sortingOrder;
            screenResolution = resolution;

            // Creation must come first, because attaching and the GetComponent calls below read
            // ImageContainerGameObject.
            CreateImageContainerGameObjectOf (nameOfGameObjectToBeContained);
            AttachContainerGameObjectTo (camera);

            imageContainerCanvas = ImageContainerGameObject.GetComponent<Canvas> ();
            imageContainerCanvasScaler = ImageContainerGameObject.GetComponent<CanvasScaler> ();
            ResetImageContainerCanvas ();
            ResetImageContainerCanvasScaler ();
        }


        public void DestroySelf()
        {
            Object.Destroy (ImageContainerGameObject);

            bindedCamera = null;
            imageContainerCanvas = null;
            imageContainerCanvasScaler = null;
        }

        private void CreateImageContainerGameObjectOf(string nameOfGameObjectToBeContained)
        {
            // For example, "Hero" yields a GameObject named "HeroContainer".
            string imageContainerGameObjectName = nameOfGameObjectToBeContained + "Container";
            ImageContainerGameObject = InstantiateImageContainerGameObject (imageContainerGameObjectName);
        }

        private GameObject InstantiateImageContainerGameObject(string imageContainerName)
        {
            return new GameObject (imageContainerName, typeof(Canvas), typeof(CanvasScaler));
        }

        private void AttachContainerGameObjectTo(Camera camera)
        {
            // Passing false keeps the object's local transform rather than preserving its world
            // position.
            ImageContainerGameObject.transform.SetParent (camera.transform, false);
        }

        private void ResetImageContainerCanvas()
        {
            imageContainerCanvas.renderMode = RenderMode.ScreenSpaceCamera;
            imageContainerCanvas.worldCamera = bindedCamera;
            imageContainerCanvas.sortingOrder = imageContainerCanvasSortingOrder;
        }

        private void ResetImageContainerCanvasScaler()
        {
            imageContainerCanvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            // Expand scales so the whole reference resolution fits, growing the canvas along
            // whichever axis the screen is proportionally larger.
            imageContainerCanvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
            imageContainerCanvasScaler.referenceResolution = screenResolution;
        }
    }

}
