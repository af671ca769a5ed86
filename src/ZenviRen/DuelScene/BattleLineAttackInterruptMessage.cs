/*
 * Declares two presentation types for an interrupted attack on the battle line: a message that
 * carries a card ID, and a query whose [QueryReply] fields are filled in by the side that answers
 * it.
 */
using Melvezo;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// バトルラインへの攻撃に割り込みが入った。
    /// </summary>
    public class BattleLineAttackInterruptMessage : PresentationMessageBase
    {
        public int CardID;
    }

    /// <summary>
    /// バトルラインへの攻撃に割り込みが Controller から View に要請。
    /// </summary>
    public class BattleLineAttackInterruptQuery : QueryBase
    {
        public int CardID;
        public int AttackCount;
        public int TotalAttckCount;
        [QueryReply] public float InterruptDuration;
        [QueryReply] public bool IsAttackTiming;
    }
}
