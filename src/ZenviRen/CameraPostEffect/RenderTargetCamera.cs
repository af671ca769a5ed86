/*
 * Shows a camera's output in a UI RawImage through a temporary RenderTexture. Awake starts with a
 * square texture whose side is the camera's larger pixel dimension. SetTarget replaces it with a
 * texture sized from the target's rect, releasing the old one first. Render runs every Update: it
 * sets the viewport height from the target's aspect and assigns the texture to the image.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenviRen;

namespace ZenviRen.CameraPostEffect
{
    [RequireComponent(typeof(Camera))]
    internal partial class RenderTargetCamera : MonoBehaviour
    {
        public bool Render()
        {
            // With no target, nothing is shown and false is returned.
            if (target == null) return false;

            // The viewport keeps its position; its width is 1 and its height is the target's
            // height over width. For example, a 200×100 image gives a height of 0.5.
            cam.rect = new Rect(cam.rect.position, new Vector2(1, target.rectTransform.rect.height / target.rectTransform.rect.width));
            target.texture = renderTexture;

            return true;
        }

        public void SetTarget(RawImage target)
        {
            this.target = target;
            SetTextureSize();
            Render();
        }

        private void SetTextureSize()
        {
            if (target != null)
            {
                float aspectRatio = target.rectTransform.rect.x / target.rectTransform.rect.y;

                if (renderTexture != null)
                {
                    // The camera is detached before the old texture is released, so it never
                    // renders into a released texture.
                    cam.targetTexture = null;
                    RenderTexture.ReleaseTemporary(renderTexture);
                }

                renderTexture = RenderTexture.GetTemporary((int)(cam.pixelWidth * aspectRatio), cam.pixelHeight);

                cam.targetTexture = renderTexture;
            }
        }

        private void Awake()
        {
            cam = base.GetComponent<Camera>();
            int maxLength = Mathf.Max(cam.pixelHeight, cam.pixelWidth);

            renderTexture = RenderTexture.GetTemporary(maxLength, maxLength);
            cam.targetTexture = renderTexture;
        }

        private void Update()
        {
            Render();
        }
    }
}
