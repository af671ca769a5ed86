/*
 * Replaces chosen cards in the current player's hand during the main phase. Validate requires the
 * player's turn and that the player lacks the CantNotDiscard flag. Every listed card id must be in
 * the hand and able to be replaced. Process hands the list and its count to DuelCalculator to
 * build the replacement executions.
 */
using Melvezo;
using Newtonsoft.Json;


namespace EvtaRel.Duel.Action
{
    public class ReplaceCard : DuelActionBase
    {
        public ReplaceCard(PlayerNo playerNo, System.Collections.Generic.List<int> cardIdList)
            : base(playerNo)
        {
            this.cardIdList = cardIdList;
        }

        public override bool Validate(global::EvtaRel.Duel.Duel duel)
        {
            if (duel.Phase != Phase.MainPhase)
                return false;

            if (duel.TurnSide != playerNo)
                return false;

            Player player = duel.GetPlayer(playerNo);
            if (player.HasFlag(PlayerFlag.CantNotDiscard))
                return false;

            Hand hand = player.GetHand();
            // Any missing or non-replaceable card rejects the whole action. An empty list passes
            // this loop.
            foreach (int cardId in cardIdList)
            {
                CardDesc cardDesc = hand.FindCardById(cardId);
                if (cardDesc == null)
                    return false;

                if (cardDesc.IsAbleToReplace() == false)
                    return false;
            }

            return true;
        }

        public override System.Collections.Generic.List<Execution.IExecution> Process(global::EvtaRel.Duel.Duel duel)
        {
            var executions = new System.Collections.Generic.List<Execution.IExecution>();
            // The count passed is the list length, so every listed card is replaced.
            executions.AddRange(DuelCalculator.CreateReplaceCardExecutions(duel, playerNo, cardIdList.Count, cardIdList, true));
            return executions;
        }

        /// <summary>
        /// Card ids from the player's hand, checked one by one in Validate.
        /// </summary>
        [JsonProperty] private readonly System.Collections.Generic.List<int> cardIdList;
    }
}
