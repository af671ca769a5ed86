namespace EvtaRel.Duel.Action
{
    using EvtaRel.Duel.Execution;
    using System.Collections.Generic;

    /// <summary>
    /// 清除玩家手牌
    /// </summary>
    public class ClearHandCardScript : DuelActionBase
    {
        public ClearHandCardScript(PlayerNo playerNo) : base(playerNo)
        {
        }

        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            var player = duel.GetPlayer(this.playerNo);
            var hand = player.GetHand();

            // The ids are copied into a new list so the discard does not hold a reference to the
            // hand's own list.
            var cardIdList = new List<int>();
            foreach (var cardId in hand.CardIdList)
            {
                cardIdList.Add(cardId);
            }
            // The whole hand goes in one DiscardCard; an empty hand still adds one discard with an
            // empty list.
            executions.Add(new DiscardCard(this.playerNo, cardIdList));
            return executions;
        }
    }
}
