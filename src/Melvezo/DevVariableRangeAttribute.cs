using System;
using UnityEngine;

namespace Melvezo
{
    [AttributeUsage(AttributeTargets.Field)]
    public class DevVariableRangeAttribute : Attribute
    {
        /// <summary>
        /// The slider bounds and step given for the marked field.
        /// </summary>
        public DevVariable.SliderDesc Desc;

        /// <summary>
        /// A float slider from min to max by step (0: free), shown with the format string.
        /// </summary>
        public DevVariableRangeAttribute(float min, float max, float step = 0f, string format = "F")
        {
            Desc = new DevVariable.SliderDesc { FloatMin = min, FloatMax = max, FloatStep = step, FormatString = format };
        }

        /// <summary>
        /// An int slider from min to max by step.
        /// </summary>
        public DevVariableRangeAttribute(int min, int max, int step = 1, string format = "F")
        {
            Desc = new DevVariable.SliderDesc { IntMin = min, IntMax = max, IntStep = step, FormatString = format };
        }
    }
}
