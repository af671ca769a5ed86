/*
 * Builds a draw list for the acting player outside PvP. Cards named in drawCardNames come first,
 * then library cards fill the list up to the hand's MaxHandAfterDraw. The list and a computed draw
 * length go to one draw execution.
 */
using EvtaRel.Duel.Execution;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Action
{
    public class DrawCardToMaxScript : DuelActionBase
    {
        [JsonProperty]
        private readonly List<string> drawCardNames;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public DrawCardToMaxScript(PlayerNo playerNo, List<string> drawCardNames_) : base(playerNo)
        {
            this.drawCardNames = drawCardNames_;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override List<IExecution> Process(Duel duel)
        {
            var executionList = new List<IExecution>();
            
            var player = duel.GetPlayer(playerNo);
            var hand = player.GetHand();
            var list = new List<int>();
            var library = player.GetLibrary();
            var deck = player.GetDeck();
            foreach (var cardName in drawCardNames)
            {
                // Names are looked up in the deck, not the library. Names with no card found are
                // skipped, and found cards are added even if they push the list past max.
                var findCard = deck.FindCard(cardName);
                if (findCard != null)
                {
                    list.Add(findCard.CardId);
                }
            }

            var max = hand.MaxHandAfterDraw;
            // Library IDs are taken in order, skipping any already picked. For example, max 7 with
            // two named cards found adds the first five other library IDs.
            foreach(var cardId in library.CardIdList)
            {
                if(list.Count >= max)
                    break;
                
                if(list.Contains(cardId))
                    continue;
                
                list.Add(cardId);
            }

            // Example: a library of 30 with max 7 gives 23, then Math.Min(23, 7) = 7 for both
            // later steps, so drawLength is 7; a library of 10 gives 3 throughout.
            var drawLengthExclude = library.Count - max;
            var drawLimitIgnoreHand= Math.Min(drawLengthExclude,player.GetHand().MaxHandAfterDraw);
            var drawLength =  Math.Min(drawLengthExclude,drawLimitIgnoreHand);

            executionList.Add(new Execution.DrawCardScript(playerNo, list, drawLength));
            
            
            return executionList;
        }
    }
}
