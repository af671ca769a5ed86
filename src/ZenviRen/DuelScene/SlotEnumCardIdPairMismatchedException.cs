/*
 * An exception type whose only content is the message passed to its constructor.
 */
using System;

namespace ZenviRen.DuelScene
{
    public class SlotEnumCardIdPairMismatchedException : Exception
    {
        public SlotEnumCardIdPairMismatchedException(string msg) : base(msg) { }
    }
}
