namespace EvtaRel.Duel.Action
{
    using EvtaRel.Duel.Execution;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 使某張牌可以打開放大功能，不讓其它卡牌打開放大
    /// </summary>
    public class BlockAnotherDetailPopupScript : DuelActionBase
    {
        /// <summary>
        /// Only the card with this name may open the detail popup while blocking is on; an empty
        /// name turns blocking off.
        /// </summary>
        [JsonProperty]
        private readonly string cardName;

        [JsonProperty]
        private readonly bool isBlock;
        public BlockAnotherDetailPopupScript(PlayerNo playerNo, string cardName, bool isBlock) : base(playerNo) { this.cardName = cardName; this.isBlock = isBlock; }

        public override bool Validate(Duel duel)
        {
            if (duel.DuelType.IsPvp())
            {
                return false;
            }

            return true;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();

            // Setting a name blocks every other card; clearing resets it to string.Empty so no
            // card is singled out.
            if (isBlock)
            {
                duel.checkDetailPopupCardName = cardName;
            }
            else
            {
                duel.checkDetailPopupCardName = string.Empty;
            }

            // The list is always empty because the change is made directly on the duel state.
            return executions;
        }
    }
}
