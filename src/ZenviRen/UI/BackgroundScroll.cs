/*
 * Pans a background layer in step with a ScrollRect as its content scrolls. Awake caches the
 * canvas and the layer's own RectTransform. LateUpdate then runs each frame, after the ScrollRect
 * has moved, reads the scroll's normalized position and sets the layer's local x or y from it. The
 * last value read is stored, so a frame with no scrolling changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
	public class BackgroundScroll : UnityEngine.EventSystems.UIBehaviour
    {
        [SerializeField]
        private ScrollRect scrollRect;

        [SerializeField]
        private bool isReverse = false;

        [SerializeField]
        private bool isClamped = false;

        /// <summary>
        /// NaN compares unequal to every float, itself included, so the first LateUpdate never
        /// takes the unchanged early return.
        /// </summary>
        private float normalizedPosition = float.NaN;
        private RectTransform canvasRectTransform;
        private RectTransform rectTransform;

        protected override void Awake()
        {
            base.Awake();
            // The first Canvas found under the root object sets the size the layer travels across.
            canvasRectTransform = transform.root.GetComponentInChildren<Canvas>().GetComponent<RectTransform>();
            rectTransform = GetComponent<RectTransform>();
            // Runs once at startup so the layer is placed before the first frame. The stored
            // position starts unset, so the first run always places the layer.
            LateUpdate();
        }

        private void LateUpdate()
        {
            if (scrollRect == null)
                return;

            // When the ScrollRect allows both axes only horizontal is followed; the vertical
            // branch runs only for vertical-only scrolling.
            if (scrollRect.horizontal)
            {
                // Clamping keeps elastic overscroll, which can push the value outside 0 to 1, from
                // sliding the layer past its ends.
                float normalizedPosition = isClamped ? Mathf.Clamp(scrollRect.horizontalNormalizedPosition, 0f, 1f) : scrollRect.horizontalNormalizedPosition;
                
                if (this.normalizedPosition == normalizedPosition)
                    return;

                this.normalizedPosition = normalizedPosition;

                // The span is canvas width minus layer width. With a canvas of 1080 and a layer of
                // 2160 the span is -1080. Not reversed, position 0 gives x = -540 + 1080 = 540 and
                // position 1 gives x = -540. At both ends the layer's edge lines up with the
                // canvas edge.
                var width = canvasRectTransform.rect.width - rectTransform.rect.width;
                Vector3 position = transform.localPosition;

                if (isReverse)
                {
                    position.x = width * 0.5f - width * normalizedPosition;
                }
                else
                {
                    position.x = width * 0.5f - width * (1f - normalizedPosition);
                }

                transform.localPosition = position;
            }
            else if (scrollRect.vertical)
            {
                float normalizedPosition = isClamped ? Mathf.Clamp(scrollRect.verticalNormalizedPosition, 0f, 1f) : scrollRect.verticalNormalizedPosition;

                if (this.normalizedPosition == normalizedPosition)
                    return;

                this.normalizedPosition = normalizedPosition;

                var height = canvasRectTransform.rect.height - rectTransform.rect.height;
                Vector3 position = transform.localPosition;

                if (isReverse)
                {
                    position.y = height * 0.5f - height * normalizedPosition;
                }
                else
                {
                    position.y = height * 0.5f - height * (1f - normalizedPosition);
                }

                transform.localPosition = position;
            }
        }		
	}
}
