using UnityEngine;

namespace ZenviRen.CameraPostEffect
{
    internal partial class GrayScaleCamera
    {
        // 0 keeps the colours, 1 is fully gray.
        [SerializeField] private float GrayScaleStrength = 1f;
        private bool isGrayScale;
        private Camera cameraComponent;
        private Material material;
        // The frame rendered while grayscale is on, before it is blitted gray to the screen.
        private RenderTexture target;
    }
}
