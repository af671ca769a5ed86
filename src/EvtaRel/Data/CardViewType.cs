/*
 * Card display layouts; Unknown is 0, so an unset field reads as Unknown.
 */
using System;

namespace EvtaRel.Data
{
    [Serializable]
    public enum CardViewType
    {
        Unknown, // OnEnable시 default로 사용됨.
        Detail,
        Hand,
        Compact,
        Illust,
        Leader,
        BattleLineAttack,
        Mid,
        Small,
    }
}
