/*
 * Builds AI duel decisions from the passed duel or AI player and keeps no state of its own. One
 * method gathers hand cards whose cost, after the player's adjustments, is more than the player's
 * current resources, and wraps them in a ReplaceCard action. The other drops candidate actions
 * that the AI player's remembrance already holds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ZenviRen.Protocol;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.AI;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    // AI 의사 결정 계산기
    internal static class AICalculator
    {
        // 코스트 부담이 되는 카드를 교체 대상으로 생성
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IDuelAction CreateReplaceAction(Duel duel, PlayerNo playerNo)
        {
            var resourceCount = duel.GetPlayer(playerNo).ResourceCount;
            var replaceIdList = new List<int>();
            var hand = duel.GetPlayer(playerNo).GetHand();
            var player = duel.GetPlayer(playerNo);

            // 드로우 방어 코드
            if (player.HasFlag(PlayerFlag.CantNotDiscard))
            {
                return null;
            }
            
            foreach (CardDesc card in hand.GetCardList())
            {
                if (!card.IsAbleToReplace())
                    continue;

                // A card is kept only when this adjusted cost is strictly greater than the
                // resources: cost 5 against 4 resources is replaced, while cost 4 against 4 stays
                // in hand.
                var countWithImplement = player.GetCardCost(card.CardCost);
                if (countWithImplement <= resourceCount)
                    continue;

                replaceIdList.Add(card.CardId);
            }

            // Null is also returned when the hand is empty or no card qualifies.
            if ( replaceIdList.Any())
                return new ReplaceCard(playerNo, replaceIdList);

            return null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IDuelAction> FilterRecentAction(List<IDuelAction> actions, AIPlayer aiPlayer)
        {
            var remembeance = aiPlayer.AIActionRememberance;
            var result = new List<IDuelAction>();
            
            // Input order is kept, and an empty input gives an empty list.
            foreach (var action in actions)
            {
                if (!remembeance.ContainsAction(action))
                {                    
                    result.Add(action);
                }
            }

            return result;
        }
    }
}
