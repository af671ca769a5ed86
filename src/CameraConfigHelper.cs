/*
 * Turns off HDR on the Camera attached to the same GameObject, once during Awake, and does nothing
 * when no Camera is attached.
 */
using UnityEngine;
using ZenviRen;

/// <summary>
/// 카메라의 HDR 설정을 제어하는 컴포넌트
/// </summary>
public partial class CameraConfigHelper : MonoBehaviour
{
    private void Awake()
    {
        targetCamera = gameObject.GetComponent<Camera>();
        ModifyCameraConfig();
    }

    private void ModifyCameraConfig()
    {
        if (targetCamera == null)
        {
            return;
        }

        targetCamera.allowHDR = false;
    }
}
