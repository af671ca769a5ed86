/*
 * Turns a meter value into one visible step. The value's offset from ValueMin is divided by
 * interval and floored to give a step index. That step's items are activated and the items of
 * every other step are deactivated. For example, ValueMin 0, interval 1 and ApplyValue 2.7 give
 * index 2; an index outside the array leaves all steps hidden.
 */
using System;
using Melvezo;
using UnityEngine;

namespace ZenviRen.UI
{
    public class StepMeter : Meter
    {
        [SerializeField]
        [Sirenix.OdinInspector.ListDrawerSettings(OnBeginListElementGUI = "BeginDrawListElement",OnEndListElementGUI ="EndDrawListElement")]
        private StepInfo[] steps;
        [SerializeField]
        private float interval =1;
        protected override void OnApply()
        {
            if(steps == null)
                return;

            if (IsActive() == false)
                return;

            var stepIndex =Mathf.FloorToInt((ApplyValue - ValueMin)/interval) ;
            StepInfo activeInfo =null;
            for (int i = 0; i < steps.Length; i++)
            {
                if (null == steps[i])
                    continue;

                // The matching step is activated only after the loop, so an item listed in several
                // steps ends up active.
                if (i == stepIndex)
                {
                    activeInfo = steps[i];             
                    continue;
                }
                steps[i].UpdateActive(false);
            }

            if (activeInfo == null)
                return;
            
            activeInfo.UpdateActive(true);     
        }

        [Serializable]
        public class StepInfo
        {
            [SerializeField]
            private Transform[] items;

            /// <summary>
            /// Null entries in items are skipped.
            /// </summary>
            public void UpdateActive(bool active)
            {
                if(items ==null)
                    return;
                
                foreach (var item in items)
                {
                    if (!item)
                        continue;

                    item.SetActive(active);
                }

            }
        }
     
    }
    
    
    

}
