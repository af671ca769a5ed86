/*
 * Message payloads for adding or clearing an area condition's mark on one character, and for
 * removing an area condition.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class SetAreaConditionEffectCharacterMessage : PresentationMessageBase
    {
        public int CardID;
        public int ConditionID;
        public bool IsAdd;
    }

    public class RemoveArenaConditionMessage : PresentationMessageBase
    {
        public int ConditionID;
    }
}
