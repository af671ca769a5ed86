/*
 * Keeps a child named "Divider" plus clones of it under this object so that dividerCount + 1
 * children are active, with the count capped at 100. The tracker drives the template's anchors and
 * anchored position while enabled and releases them on disable.
 */
using System.Linq;
using Melvezo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    [ExecuteInEditMode]
    public class Ruler : UIBehaviour
    {
        [SerializeField]
        private int dividerCount;

        private DrivenRectTransformTracker tracker = new DrivenRectTransformTracker();

        public int DividerCount
        {
            get
            {
                return dividerCount;
            }
            set
            {
                dividerCount = value;
                UpdateDivider();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateDivider();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            tracker.Clear();
        }

        private void UpdateDivider()
        {
            var divider = transform.FindChildByName<RectTransform>("Divider");
            if (divider == null) return;

            tracker.Clear();
            tracker.Add(this, divider, DrivenTransformProperties.Anchors | DrivenTransformProperties.AnchoredPosition);

            // Example: count 3 with only the template present creates clones for i = 0, 1, 2,
            // giving four children, all active; lowering the count to 1 later deactivates the last
            // two.
            var count = Mathf.Min(dividerCount, 100);

            for (var i = transform.childCount - 1; i < count; i++)
            {
                var rTarget = Instantiate(divider, transform);
                rTarget.gameObject.hideFlags = HideFlags.DontSave;
            }

            for (var i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).SetActive(i < count + 1);
            }
        }
    }
}
