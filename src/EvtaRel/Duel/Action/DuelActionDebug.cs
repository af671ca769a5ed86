/*
 * Debug-only duel actions, each of which validates only when the duel reports debug use as
 * allowed. Process never applies anything itself; it returns executions for the caller to run in
 * order. The actions can zero a player's HP, set a player's resource counts to a chosen number, or
 * turn the duel into a debug match. For the debug match, one copy of each qualifying card goes to
 * both players, both sides are handed to the default AI, the in-game status is changed, and both
 * players' resource values are set to the default maximum.
 */
using EvtaRel.Duel.AI;
using EvtaRel.Duel.Execution;
using EvtaRel.Data;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Action
{
    #region For Debug
    /// <summary>
    /// Its single execution drops this action's player to zero HP.
    /// </summary>
    public class SetPlayerHpZeroDebug : DuelActionBase
    {
        public SetPlayerHpZeroDebug(PlayerNo playerNo) : base(playerNo)
        {
        }

        public override bool Validate(Duel duel)
        {
            // Without this gate a normal duel would accept the action.
            if (duel.IsDebugUsable == false)
            {
                return false;
            }

            return true;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            executions.Add(new Execution.SetPlayerHpZero(this.playerNo));
            return executions;
        }
    }

    /// <summary>
    /// 주어진 PlayerNo의 플레이어의 리소스 갯수를 변경합니다. Debug에서만 작동합니디.
    /// </summary>
    public class DuelActionSetResourceDebug : DuelActionBase
    {
        /// <summary>
        /// 변경할 리소스 갯수
        /// </summary>
        [JsonProperty]
        private readonly int resourceCount;

        public DuelActionSetResourceDebug(PlayerNo playerNo, int resourceCount) :
            base(playerNo)
        {
            this.resourceCount = resourceCount;
        }

        public override bool Validate(Duel duel)
        {
            return duel.IsDebugUsable;
        }

        // 보유 리소스 갯수, 소모한 리소스 갯수를 resourceCount로 지정
        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            // The same count is passed twice, followed by -1 and true; StartDebugDuel passes false
            // in that last position.
            executions.Add(new Execution.SetPlayerResourceCount(this.playerNo, this.resourceCount, this.resourceCount, -1, true));
            return executions;
        }
    }

    /// <summary>
    /// 완성된 모든 카드로 구성한 덱으로 디버그 듀얼을 시작한다. Debug에서만 작동합니다.
    /// </summary>
    public class StartDebugDuel : DuelActionBase
    {
        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="playerNo">액션을 요청한 플레이어</param>
        [JsonConstructor]
        public StartDebugDuel(PlayerNo playerNo) : base(playerNo)
        {
        }

        public override bool Validate(Duel duel)
        {
            if (duel.IsDebugUsable == false)
            {
                return false;
            }

            return true;
        }

        public override List<IExecution> Process(Duel duel)
        {
			var executions = new List<IExecution>();

			var cardSet = new List<CardInfo>();

			// Each name the card factory returns is checked once, in the order it returns them.
			var cardNameList = duel.CardFactory.GetAllCardNames();

			foreach (var cardName in cardNameList)
			{
				var cardData = duel.CardFactory.GetCardData(cardName);

				// Only cards that are Completed and not booster-banned enter the deck, each with a
				// count of 1, so 40 qualifying names give a 40-entry list.
				if (cardData.progress != Progress.Completed)
					continue;

				if (cardData.boosterBan == true)
					continue;

				cardSet.Add(new CardInfo(cardName, 1));
			}

            int player1CollectionStatusValue = 0;
            // Player1 gets 0 and Player2 gets one more than the deck size, for example 41 for 40
            // cards, while both receive the same card list.
            int player2CollectionStatusValue = cardSet.Count + 1;

			executions.Add(new ChangeDeckCardsForDebug(PlayerNo.Player1, cardSet, player1CollectionStatusValue));
			executions.Add(new ChangeDeckCardsForDebug(PlayerNo.Player2, cardSet, player2CollectionStatusValue));

			// After this, both players are driven by the AI in Default mode.
			executions.Add(new SetAI(PlayerNo.Player1, AIMode.Default));
			executions.Add(new SetAI(PlayerNo.Player2, AIMode.Default));

			executions.Add(new ChangeIngameStatusForDebug());

			// Both resource values of each player are set to DuelConstant.DefaultResourceCountMax.
			var resourceCount = DuelConstant.DefaultResourceCountMax;

            executions.Add(new SetPlayerResourceCount(PlayerNo.Player1, resourceCount, resourceCount, -1, false));
            executions.Add(new SetPlayerResourceCount(PlayerNo.Player2, resourceCount, resourceCount, -1, false));

            // The caller receives the steps in this order: deck changes, AI setup, status change,
            // then resources.
            return executions;
        }
    }
    #endregion // For Debug
}
