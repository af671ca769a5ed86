/*
 * Drives a progress bar made of several images from one value between 0 and 1. Stretched images
 * get a width in proportion to the value, and filled images get a matching fill amount. Setting
 * Value or MaxWidth recomputes every image at once.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Melvezo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    /// <summary>
    /// MV용 UI 오브젝트 컴포넌트
    /// </summary>
    public class 
        MVProgressBar : UIBehaviour
    {
        [SerializeField] private List<Image> progressImageList;
        [SerializeField] private float maxWidth;
        [SerializeField] private float value_;
        [SerializeField] private float padding;
        

        public float Value
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => value_;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                value_ = value;
                // Clamps the value to the range 0 to 1, so 1.5 is stored as 1 and -0.2 as 0.
                value_ = Mathf.Min(value_, 1f);
                value_ = Mathf.Max(value_, 0f);

                UpdateProgress();
            }
        }

        public float MaxWidth
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => maxWidth;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                maxWidth = value;

                UpdateProgress();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateProgress()
        {
            foreach (var item in progressImageList)
            {
                if (item == null)
                {
                    continue;
                }

                switch (item.type)
                {
                    case Image.Type.Simple:
                    case Image.Type.Sliced:
                    case Image.Type.Tiled:
                        // A left-edge pivot keeps the left end fixed, so a width change grows or
                        // shrinks the bar to the right.
                        item.rectTransform.pivot = item.rectTransform.pivot.OverrideX(0f);
                        if (Value > 0f)
                        {
                            // This is the sum of the sprite's left and right borders, the smallest
                            // width that keeps a sliced sprite's edges whole.
                            float fPivotLimitValue = item.sprite != null ? item.sprite.border.x + item.sprite.border.z : 0f;
                            var value = Value * maxWidth + padding;
                            value = Mathf.Min(value, maxWidth);
                            // The lower limit is applied after the maxWidth cap, so the border
                            // limit wins even over maxWidth. For example, with maxWidth 200 and
                            // padding 10, Value 0.5 gives 110, 0.97 gives 204 capped to 200, and
                            // 0.05 with borders 12+12 gives 20 raised to 24.
                            value = Mathf.Max(value, fPivotLimitValue);
                            item.rectTransform.sizeDelta = item.rectTransform.sizeDelta.OverrideX(value);
                        }
                        else
                        {
                            // A zero value hides the bar fully, bypassing both the padding and the
                            // border limit.
                            item.rectTransform.sizeDelta = item.rectTransform.sizeDelta.OverrideX(0f);
                        }
                        
                        break;
                    case Image.Type.Filled:
                        item.fillAmount = Value;
                        break;
                }
            }
        }
    }
}
