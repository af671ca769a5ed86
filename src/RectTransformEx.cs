/*
 * Sets a RectTransform's size by deriving sizeDelta from its parent's rect and its anchor spread.
 */
using UnityEngine;

public static class RectTransformEx
{
    public static void SetSizeWithCurrentAnchors(this RectTransform rectTransform, Vector2 size)
    {
        var parent = rectTransform.parent as RectTransform;
        var parentSize = parent ? parent.rect.size : Vector2.zero;
        var anchorMax = rectTransform.anchorMax;
        var anchorMin = rectTransform.anchorMin;

        var sizeDelta = rectTransform.sizeDelta;
        // A parent width of 400 with anchors 0.25 to 0.75 spans 200, so a width of 300 gives
        // sizeDelta.x 100.
        sizeDelta.x = size.x - parentSize.x * (anchorMax.x - anchorMin.x);
        sizeDelta.y = size.y - parentSize.y * (anchorMax.y - anchorMin.y);
        rectTransform.sizeDelta = sizeDelta;
    }
}
