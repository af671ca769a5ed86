/*
 * Adjusts a horizontal or vertical layout group's spacing every frame, in edit mode too, based on
 * whether its children fit. The sum of the children's sizes along the group's axis, plus gaps at
 * the default spacing, is compared with the container's size. If everything fits, the default
 * spacing is used. Otherwise the spacing is shifted by childToSpacing per child and clamped to
 * spacingMin or spacingMax.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    [ExecuteInEditMode]
    public partial class LayoutGroupSpaceingAssistant : MonoBehaviour
    {
        [SerializeField] private float childToSpacing;
        private bool isHorizontal;
        [SerializeField] private HorizontalOrVerticalLayoutGroup layoutGroup;
        private RectTransform layoutRectTf;
        [SerializeField] private float spacingDefault;
        [SerializeField] private float spacingMax;
        [SerializeField] private float spacingMin;
        #region MonoBehaviour
        void Awake()
        {
            Initialize();
        }
        #endregion

        /// <summary>
        /// Turns off child force-expand so children keep their own sizes, which the fit test in
        /// Update sums. Without a layout group it only records this object's RectTransform.
        /// </summary>
        void Initialize()
        {
            if (layoutGroup != null)
            {
                layoutGroup.childForceExpandWidth = false;
                layoutGroup.childForceExpandHeight = false;

                layoutRectTf = layoutGroup.GetComponent<RectTransform>();
                isHorizontal = layoutGroup is HorizontalLayoutGroup;
            }
            else
            {
                layoutRectTf = transform as RectTransform;
            }
        }

        void Update()
        {
            if (layoutGroup == null) return;

            // Example: three children 100 wide with default spacing 10 give 2 × 10 + 300 = 320
            // preferred. In a 400-wide container this fits, so the spacing stays 10.
            if(isHorizontal)
            {
                float preferred = (layoutRectTf.childCount - 1) * spacingDefault;
                for(int index = 0; index < layoutRectTf.childCount; index++)
                {
                    preferred += (layoutRectTf.GetChild(index) as RectTransform).rect.width;
                }

                UpdateSpacing(preferred, layoutRectTf.rect.width);
            }
            else
            {
                float preferredHeight = (layoutRectTf.childCount - 1) * spacingDefault;
                for (int index = 0; index < layoutRectTf.childCount; index++)
                {
                    preferredHeight += (layoutRectTf.GetChild(index) as RectTransform).rect.height;
                }

                UpdateSpacing(preferredHeight, layoutRectTf.rect.height);
            }
        }

        void UpdateSpacing(float preferred, float current)
        {
            if (preferred < current)
            {
                layoutGroup.spacing = spacingDefault;
            }
            else
            {
                // Example: default 10, three children and childToSpacing -2 give 10 - 6 = 4. A
                // negative step is floored at spacingMin, and a positive step is capped at
                // spacingMax.
                float additive = spacingDefault + layoutRectTf.childCount * childToSpacing;

                if (childToSpacing < 0)
                {
                    layoutGroup.spacing = Mathf.Max(additive, spacingMin);
                }
                else
                    layoutGroup.spacing = Mathf.Min(additive, spacingMax);
            }
        }
    }
}
