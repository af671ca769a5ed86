/*
 * A parameterless exception type that carries no message and no extra state.
 */
using System;

namespace ZenviRen.DuelScene
{
    public class MoveTargetSlotCharacterNotNullException : Exception
    {
        public MoveTargetSlotCharacterNotNullException() { }
    }
}
