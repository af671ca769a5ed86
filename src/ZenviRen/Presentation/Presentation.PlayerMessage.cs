/*
 * Declares plain data messages about a player's leader, its HP and its resources, plus board
 * resource updates. They hold fields only and have no behaviour. Most derive from
 * PlayerMessageBase, but LastResourceChangedBoardMessage uses PresentationMessageBase and also
 * carries a callback.
 */
using EvtaRel;
using System;

namespace ZenviRen.Presentation
{
    #region MainPart

    public class HitLeaderMessage : PlayerMessageBase
    {
        public string HitEffect;
        public bool FinalAttack;
        public bool MuteSound;
    }

    public class SetLeaderMaxHpMessage : PlayerMessageBase
    {
        public int MaxHp;
        public int AdditionalHp;
        public bool PlayPresentation;
    }

    public class SetLeaderHideHpMessage : PlayerMessageBase
    {
        public bool Active;
    }

    /// <summary>
    /// Carries both the resulting Hp and the Damage amount, so a handler has both values without
    /// deriving one from the other.
    /// </summary>
    public class SetLeaderHpMessage : PlayerMessageBase
    {
        public int Hp;
        public int Damage;
    }
    #endregion

    public class SetLeaderResourceMessage : PlayerMessageBase
    {
        public int ResultResourceCount;
        public int ChangeResourceCount;
        public int FromSlotEnum;
        public bool IsBattleLineAttack;
    }
    
    public class SetLeaderMaxResourceMessage : PlayerMessageBase
    {
        public int MaxResourceCount;
    }

    #region board

    public class LastResourceChangedBoardMessage : PresentationMessageBase
    {
        public int Changed;
        /// <summary>
        /// A callback supplied by the sender for the handler to invoke; it stays null if the sender
        /// does not set it.
        /// </summary>
        public Action OnArrive;
    }
    
    public class SetResourceMaxMessage : PlayerMessageBase
    {
        public int ResourceMax;
    }

    public class SetResourceMessage : PlayerMessageBase
    {
        public int Resource;
    }
    #endregion
}
