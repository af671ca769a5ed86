/*
 * An exception type that just forwards the given message to the base Exception.
 */
using System;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class SlotFoundBySlotEnumNullException : Exception
    {
        public SlotFoundBySlotEnumNullException(string msg) : base(msg) { }    
    }
}
