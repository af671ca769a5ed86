using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    /// <summary>
    /// Which slot targeting measures from.
    /// </summary>
    public enum TargettingBase
    {
        /// <summary>
        /// Uses the SourceSlot value.
        /// </summary>
        SourceSlot,      //SourceSlot 값을 사용
        /// <summary>
        /// Uses the slot chosen in the UI as the source slot.
        /// </summary>
        SelectedSlot,    //UI로 선택한 slot값을 sourceSlot으로 사용 함
        /// <summary>
        /// Reuses the previous action's target when one is needed.
        /// </summary>
        NeedPrevTarget,  //필요한 경우 앞선 action의 타겟을 사용
        NonTarget,
        MyLeader,
        OpponentLeader,
    }
}
