/*
 * Debug action that creates a fresh token card of a named character and recruits it into a chosen
 * slot. Validate requires debug use and that the named card's type counts as a character card.
 * Process emits two executions in order: registering the token, then the recruit script. The
 * script refers to the new card's id, so the token must be registered first.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel.Action
{
    public class RecruitCharacterDebug : DuelActionBase
    {
        [JsonProperty] public readonly string CardName;
        [JsonProperty] public readonly SlotEnum SlotEnum;
        [JsonProperty] public readonly bool IsQuickRecruit;
        public RecruitCharacterDebug(PlayerNo playerNo, SlotEnum slotEnum, string cardName, bool isQuickRecruit = false) : base(playerNo) { this.SlotEnum = slotEnum; this.CardName = cardName; this.IsQuickRecruit = isQuickRecruit; }
        
        public override bool Validate(Duel duel)
        {
            if (!duel.IsDebugUsable) return false;
            var cardData = duel.CardFactory.GetCardData(CardName);
            if (!cardData.cardType.IsCharacterCard()) return false;
            return true;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();

            // The token id is drawn when the action is processed, not when it is built or
            // validated.
            var tokenId = duel.GetNextTokenId(playerNo);
            var cardData = duel.CardFactory.GetCardData(CardName);
            var cardDesc = new CardDesc(CardName, tokenId, 1, playerNo, cardData.cost, true, false, false);
            executions.Add(new RegisterTokenCard(playerNo, cardDesc));
            // WaveOrder.None is passed, and IsQuickRecruit defaults to false when the constructor
            // caller leaves it out.
            executions.Add(new RecruitCharacterScript(SlotEnum, cardDesc.CardId, IsQuickRecruit, WaveOrder.None));

            return executions;
        }
    }
}
