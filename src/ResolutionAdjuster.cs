/*
 * Scales a RectTransform uniformly so that it covers its RootRect, on Start and on every enable.
 */
using UnityEngine;

// 캔버스 RectTransform에 부착되어 Canvas가 Enable될 때마다 RectTransform Scale을 보정해줌.

[RequireComponent(typeof(RectTransform))]
public partial class ResolutionAdjuster : MonoBehaviour
{
    private void Start()
    {
        AdjustRectScale();
    }

    private void OnEnable()
    {
        AdjustRectScale();
    }

    private void AdjustRectScale()
    {
        if ( RootRect == null )
        {
            return;
        }

        RectTransform thisTransform = transform.GetComponent<RectTransform>();

        Vector2 targetResolution = RootRect.rect.size;
        float scaleX = targetResolution.x / thisTransform.rect.size.x;
        float scaleY = targetResolution.y / thisTransform.rect.size.y;

        // The larger ratio makes the rect fill the root: a 1280x720 rect under a 1920x1200 root
        // gives 1.5 and 1.667, so the scale is 1.667.
        thisTransform.localScale = scaleX > scaleY ? Vector3.one * scaleX : Vector3.one * scaleY;
    }
}
