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
    }
}
