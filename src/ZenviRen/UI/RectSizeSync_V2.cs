/*
 * Sizes each listed target's rect from this object's own rect, plus a margin on enabled axes, the
 * opposite direction of RectSizeSync. Enabling, or any change to this rect's dimensions, schedules
 * a coroutine that waits one frame. It then resizes every target, keeping the target's own size on
 * axes left unfitted, and marks the target's Graphic dirty. It also runs in edit mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    [ExecuteInEditMode]
    public class RectSizeSync_V2 : UIBehaviour
    {
        [SerializeField]
        private List<TargetData> targetDataList = new List<TargetData>();
        
        [System.Serializable]
        public class TargetData
        {
            public RectTransform Target;

            [Sirenix.OdinInspector.LabelText("Horizontal"), Sirenix.OdinInspector.HorizontalGroup("Horizontal")]
            public bool HorizontalFit;

            [Sirenix.OdinInspector.LabelText("Margin"), Sirenix.OdinInspector.HorizontalGroup("Horizontal")]
            public int HorizontalMargin;

            [Sirenix.OdinInspector.LabelText("Vertical"), Sirenix.OdinInspector.HorizontalGroup("Vertical")]
            public bool VerticalFit;

            [Sirenix.OdinInspector.LabelText("Margin"), Sirenix.OdinInspector.HorizontalGroup("Vertical")]
            public int VerticalMargin;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            SetDirty();
        }
        
        public void AddTargetData(TargetData targetData)
        {
            targetDataList.Add(targetData);
        }

        private void SetDirty()
        {
            // Coroutines cannot start on an inactive behaviour, so changes made while inactive are
            // dropped until OnEnable calls this again.
            if (!IsActive())
                return;

            // Each call starts its own coroutine, so several dimension changes in one frame lead
            // to several updates on the next frame.
            StartCoroutine(DelayedUpdateSize());
        }

        private IEnumerator DelayedUpdateSize()
        {
            yield return null;
            UpdateSize();
        }

        private void UpdateSize()
        {
            var targetSize = Vector2.zero;

            foreach (var targetData in targetDataList)
            {
                if (targetData.Target == null)
                    continue;

                // Starts from the target's current size, so unfitted axes are written back
                // unchanged.
                targetSize = targetData.Target.rect.size;

                if (targetData.HorizontalFit)
                    targetSize.x = (transform as RectTransform).rect.size.x + targetData.HorizontalMargin;

                if (targetData.VerticalFit)
                    targetSize.y = (transform as RectTransform).rect.size.y + targetData.VerticalMargin;

                targetData.Target.SetSizeWithCurrentAnchors(targetSize);

                var graphic = targetData.Target.GetComponent<Graphic>();

                if (graphic != null)
                    graphic.SetAllDirty();
            }
        }
    }
}
