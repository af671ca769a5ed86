/*
 * Moves this UI element vertically at a different rate from a ScrollRect's content to create a
 * parallax effect. Awake records the starting local Y and a centre offset taken from the element's
 * position inside the content, and LateUpdate recomputes the Y whenever the scroll position
 * changes.
 */
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public class ParallaxVerticalScroll : UnityEngine.EventSystems.UIBehaviour
    {
        [SerializeField]
        ScrollRect scrollRect = default;

        float verticalNormalizedPosition = default;

        float baseY = default;

        float centerY = default;

        /// <summary>
        /// A value of 1 gives zero offset, so the element moves exactly with the content.
        /// </summary>
        [SerializeField]
        float ratio = 1.0f;

        protected override void Awake()
        {
            base.Awake();

            if (scrollRect == null)
            {
                return;
            }

            baseY = transform.localPosition.y;
            var localSpacePosition = scrollRect.content.InverseTransformPoint(transform.position);
            var distance = localSpacePosition.y;
            var halfOfHeight = scrollRect.viewport.rect.size.y * 0.5f;
            // Example: with a viewport height of 800, a distance of 1000 gives max(600, 400) =
            // 600; a distance of 800 or less gives 0.
            if (distance > scrollRect.viewport.rect.size.y)
            {
                centerY = Mathf.Max(distance - halfOfHeight, halfOfHeight);
            }
            else
            {
                centerY = 0f;
            }
        }

        private void LateUpdate()
        {
            if (scrollRect == null)
            {
                return;
            }
            // Skips the work on frames where the normalized position has not changed.
            if (verticalNormalizedPosition != scrollRect.verticalNormalizedPosition)
            {
                verticalNormalizedPosition = scrollRect.verticalNormalizedPosition;
                var contentPosition = scrollRect.content.anchoredPosition;
                var basePoint = contentPosition.y;
                // Example: with ratio 1.5, content y 200 and centerY 0, the offset is 200 × 0.5 ×
                // 0.5 = 50, added to baseY.
                var result = baseY + ((basePoint + centerY) * (ratio - 1.0f) * 0.5f);
                var curPos = transform.localPosition;
                curPos.y = result;
                transform.localPosition = curPos;
            }
        }
    }
}
