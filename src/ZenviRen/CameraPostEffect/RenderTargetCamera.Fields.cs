using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.CameraPostEffect
{
    internal partial class RenderTargetCamera
    {
        // The image that shows what this camera renders.
        [SerializeField] private RawImage target;
        private Camera cam;
        private RenderTexture renderTexture;
    }
}
