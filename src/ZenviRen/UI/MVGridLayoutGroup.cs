/*
 * Arranges the direct RectTransform children in rows, starting at the padded top-left corner, and
 * wraps to a new row when a child will not fit. It then shifts each finished row for center or
 * right alignment, and it can resize its own height to fit the content. After each pass it reports
 * its height to a parent MVGridLayoutGroup, which realigns when that height changed, so nested
 * grids update bottom-up. Alignment runs on Awake, on size, animation and child changes, and on
 * the horizontal layout pass. During a canvas layout rebuild, and on child-change or layout-pass
 * triggers, it waits one frame through a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Melvezo;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    /// <summary>
    /// MV 용  Grid Layout 그룹
    /// 이 컴포넌트만 사용하여 자동정렬 된다.
    /// </summary>
    public partial class MVGridLayoutGroup : LayoutGroup
    {
        /// <summary>
        /// Holds the last height that each nested grid child reported through UpdateAlignByChild;
        /// it is read only to skip a realign when a child's height is unchanged.
        /// </summary>
        [SerializeField] private List<KeyValuePair<GameObject, float>> childList = new List<KeyValuePair<GameObject, float>>();
        [SerializeField] private Vector2 spacing;
        [SerializeField] private ChildAlignment childAlinAlignment;
        /// <summary>
        /// When set, inactive children are skipped and take no space in any row.
        /// </summary>
        [SerializeField, LabelText("Active꺼진 객체 제외")] private bool excludeDeactivatedObject;
        /// <summary>
        /// When set, UpdateAlign resizes this rect's height to the summed row heights plus top and
        /// bottom padding.
        /// </summary>
        [SerializeField, LabelText("정렬 후 세로 길이 조정")] private bool updateVerticalFit;

        private enum ChildAlignment
        {
            UpperLeft,
            UpperCenter,
            UpperRight,
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Awake()
        {
            base.Awake();

            SetDirtyOverrided();
        }

        /// <summary>
        /// 정렬해줌
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateAlign()
        {
            float width = rectTransform.rect.width;
            // This is the top inner edge in local space: the distance from the pivot to the top
            // edge, less the top padding; rows are placed downward from here.
            float heightOffset = rectTransform.rect.height * (1 - rectTransform.pivot.y) - padding.top;
            // Despite its name, xOffset holds the height of the tallest child in the current row,
            // while yOffset holds the total content height so far.
            float xOffset = 0f;
            float yOffset = 0f;
            // This starts at the full width, so the first child is compared against a width
            // without padding; after each child it becomes the free space left in the padded row.
            float horizontalRemainingSpace = width;
            float xPos = rectTransform.rect.width * -rectTransform.pivot.x + padding.left;
            float currentXPos = xPos;
            float yPos = heightOffset;
            List<RectTransform> lineList = new List<RectTransform>();

            for (int i = 0; i < rectTransform.childCount; i++)
            {
                var childRectTransform = rectTransform.GetChild(i) as RectTransform;
                if (childRectTransform == null)
                {
                    continue;
                }

                if (excludeDeactivatedObject)
                {
                    if (childRectTransform.GetActiveSelf() == false)
                    {
                        continue;
                    }
                }

                float childWidth = childRectTransform.rect.width;
                float childHeight = childRectTransform.rect.height;
                float childPivotWidth = childWidth * childRectTransform.pivot.x;
                float childPivotHeight = childHeight * (1 - childRectTransform.pivot.y);
                // A child wider than the space left, less the spacing before it, starts a new row.
                // The first child also lands here when it is wider than the full rect width, which
                // drops it one row down.
                if (childWidth + (lineList.Count > 0 ? spacing.x : 0f) > horizontalRemainingSpace)
                {
                    childRectTransform.transform.localPosition = new Vector3(xPos + childPivotWidth,
                        yPos - xOffset - spacing.y - childPivotHeight, childRectTransform.transform.localPosition.z);

                    currentXPos = xPos + childWidth + spacing.x;
                    // The new row's top sits below the previous row by that row's tallest height
                    // plus the vertical spacing.
                    yPos = yPos - xOffset - spacing.y;

                    xOffset = childHeight;
                    yOffset += xOffset + spacing.y;
                    // The finished row is aligned using the free space computed before this child.
                    // For example, with width 100, no padding, spacing 10 and three children 40
                    // wide, the space after two is 100-100+10 = 10, so the third wraps and
                    // UpperCenter shifts the first two by 5.
                    UpdateLineAlign(lineList, horizontalRemainingSpace);
                    lineList.Clear();
                }
                else
                {
                    childRectTransform.transform.localPosition = new Vector3(currentXPos + childPivotWidth,
                        yPos - childPivotHeight, childRectTransform.transform.localPosition.z);

                    currentXPos = currentXPos + childWidth + spacing.x;
                    // The total height grows only by how much this child exceeds the tallest
                    // height already in the current row.
                    yOffset = Mathf.Max(yOffset, yOffset - xOffset + childHeight);
                }


                xOffset = Mathf.Max(xOffset, childHeight);
                // currentXPos minus xPos counts each placed width plus one trailing spacing for
                // each child. Adding spacing.x back drops the last trailing gap, which leaves the
                // inner width less the widths and the gaps between them.
                horizontalRemainingSpace = width - currentXPos + xPos + spacing.x - padding.left - padding.right;

                lineList.Add(childRectTransform);
            }

            // The last row never triggers a wrap, so it is aligned here.
            UpdateLineAlign(lineList, horizontalRemainingSpace);
            lineList.Clear();

            if (updateVerticalFit)
            {
                UpdateVerticalFit(yOffset);
            }

            var parent = transform.parent;
            if (parent != null)
            {
                var layout = parent.GetComponent<MVGridLayoutGroup>();
                if (layout != null)
                {
                    // This passes sizeDelta.y, which reflects the vertical fit only when
                    // updateVerticalFit is on.
                    layout.UpdateAlignByChild(gameObject, rectTransform.sizeDelta.y);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdateAlignByChild(GameObject child, float height)
        {
            // A missing child yields the default pair, whose Key is null.
            var item = childList.FirstOrDefault(x => x.Key == child);
            if (item.Key == null)
            {
                childList.Add(new KeyValuePair<GameObject, float>(child, height));
                UpdateAlign();
                return;
            }

            // Only an exactly equal height counts as unchanged; it stops the realign and with it
            // the propagation up the chain.
            if (Math.Abs(item.Value - height) == 0f)
            {
                return;
            }

            childList[childList.IndexOf(item)] = new KeyValuePair<GameObject, float>(child, height);
            UpdateAlign();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateLineAlign(List<RectTransform> list, float horizontalRemainingSpace)
        {
            if (childAlinAlignment == ChildAlignment.UpperLeft)
            {
                return;
            }

            foreach (var item in list)
            {
                switch (childAlinAlignment)
                {
                    case ChildAlignment.UpperRight:
                        // Rows are packed from the left, so moving every item by the whole
                        // leftover space flushes the row to the right, and moving by half of it
                        // centers the row.
                        item.localPosition += new Vector3(horizontalRemainingSpace, 0f, 0f);
                        break;
                    case ChildAlignment.UpperCenter:
                        item.localPosition += new Vector3(horizontalRemainingSpace * 0.5f, 0f, 0f);
                        break;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateVerticalFit(float height)
        {
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height + padding.bottom + padding.top);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void SetDirtyOverrided()
        {
            if (!IsActive())
            {
                return;
            }

            // Aligning while Unity is rebuilding layout is put off by one frame.
            if (CanvasUpdateRegistry.IsRebuildingLayout())
            {
                StartCoroutine(DelayedSetDirty());
            }
            else
            {
                UpdateAlign();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        IEnumerator DelayedSetDirty()
        {
            // Waits one frame before aligning.
            yield return null;
            UpdateAlign();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            SetDirtyOverrided();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnTransformChildrenChanged()
        {
            // This is always deferred one frame, unlike SetDirtyOverrided, which aligns at once
            // when no rebuild is running.
            StartCoroutine(DelayedSetDirty());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnDidApplyAnimationProperties()
        {
            SetDirtyOverrided();
        }

        /// <summary>
        /// Left empty, like SetLayoutVertical: this group's placement comes from UpdateAlign, not
        /// from the layout system's vertical passes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CalculateLayoutInputVertical()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetLayoutHorizontal()
        {
            // The horizontal layout pass only schedules a realign for the next frame.
            StartCoroutine(DelayedSetDirty());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetLayoutVertical()
        {
        }
    }
}
