/*
 * Rebuilds the acting player's hand outside PvP. It discards the whole hand, returns the used zone
 * to the library, then draws the named cards first and fills the rest from the library in order.
 * The draw list and counts come from the hand and library as they stand while Process runs, and
 * the three executions are only queued. A null name list is stored as an empty one, so
 * drawCardNames is never null.
 */
#nullable enable

using System;
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class ResetHandAndLibraryScript : DuelActionBase
    {
        [JsonProperty]
        private readonly List<string> drawCardNames;

        public ResetHandAndLibraryScript(PlayerNo playerNo, List<string> drawCardNames): base(playerNo)
        {
            if (drawCardNames != null)
            {
                this.drawCardNames = drawCardNames;
            }
            else
            {
                this.drawCardNames = new List<string>();
            }
        }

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
            var player = duel.GetPlayer(playerNo);

            // 핸드의 카드를 모두 버림
            var hand = player.GetHand();
            var cardIdList = new List<int>();
            foreach (var desc in hand.CardIdList)
            {
                cardIdList.Add(desc);
            }
            executions.Add(new DiscardCard(playerNo, cardIdList, false));

            // 사용한 카드를 창고로 되돌림
            executions.Add(new AddCardToLibraryFromUsedZone(playerNo));

            // 창고에서 핸드로 올릴 카드 선택
            var drawIdList = new List<int>();
            {
                var library = player.GetLibrary();

                foreach (var drawCardName in drawCardNames)
                {
                    // A name that is missing from the library falls back to the hand, whose cards
                    // are discarded by the step above; a name found in neither place is skipped
                    // with no error.
                    var cardDesc = library.FindCardByName(drawCardName);
                    if (cardDesc != null)
                    {
                        drawIdList.Add(cardDesc.CardId);
                    }
                    else
                    {
                        cardDesc = hand.FindCardByName(drawCardName);
                        if (cardDesc != null)
                        {
                            drawIdList.Add(cardDesc.CardId);
                        }
                    }
                }
            }

            // 뽑아야 할 카드 수 계산
            var maxDrawCount = hand.MaxHandAfterDraw;
            {
                var library = player.GetLibrary();
                foreach (var cardId in library.CardIdList)
                {
                    // Filling stops once the list, named cards included, reaches MaxHandAfterDraw,
                    // and ids already picked by name are not added twice. Example: a limit of 5
                    // with 2 named cards adds at most 3 more ids from the front of the library.
                    if (drawIdList.Count >= maxDrawCount)
                    {
                        break;
                    }

                    if (!drawIdList.Contains(cardId))
                    {
                        drawIdList.Add(cardId);
                    }
                }
            }

            // 뽑은 후 창고에 남는 카드 수 계산
            var deckCount = (player.GetLibrary().Count - maxDrawCount);

            // With library count L and limit M, deckCount is L − M and realDrawCount is Math.Min(L
            // − M, M); min below is then the same value. Example: L 12 and M 5 give 7, then 5.
            var realDrawCount = Math.Min(deckCount,
                player.GetHand().MaxHandAfterDraw);

            // 실제로 뽑아야 하는 카드 수
            var min = Math.Min(deckCount, realDrawCount);

            // The draw execution receives the chosen ids together with that count.
            executions.Add(new Execution.DrawCardScript(playerNo, drawIdList, min));
            
            return executions;
        }
    }
}
