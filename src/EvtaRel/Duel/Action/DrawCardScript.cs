/*
 * Draws named cards for the acting player outside PvP. Process collects the IDs of all library
 * cards whose Name matches cardName and hands them, with the library size, to a draw execution.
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
    public class DrawCardScript : DuelActionBase
    {
        [JsonProperty]
        private readonly string cardName;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public DrawCardScript(PlayerNo playerNo, string cardName) : base(playerNo)
        {
            this.cardName = cardName;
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
            var cardList = player.GetLibrary().GetCardList();
            // Matching is exact, case-sensitive string equality and keeps library order. For
            // example, a 20-card library holding two copies gives two IDs and a count of 20, while
            // no match gives an empty list.
            var list = cardList.Where(cardDesc => cardDesc.Name == cardName).Select(cardDesc => cardDesc.CardId).ToList();

            executionList.Add(new Execution.DrawCardScript(playerNo, list, cardList.Count));
            return executionList;
        }
    }
}
