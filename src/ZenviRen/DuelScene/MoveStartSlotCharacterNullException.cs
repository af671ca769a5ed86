/*
 * An exception type with no message or extra data, identified only by its type.
 */
using System;

namespace ZenviRen.DuelScene
{
    public class MoveStartSlotCharacterNullException : Exception
    {
        public MoveStartSlotCharacterNullException() { }
    }
}
