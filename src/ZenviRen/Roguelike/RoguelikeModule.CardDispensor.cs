using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EvtaRel.Data;

namespace ZenviRen.Roguelike
{
    public partial class RoguelikeModule
    {
        partial class CardDispensor
        {
            /// <summary>
            /// Groups the candidate cards by rarity, so Dispense can draw from the rarity the dice
            /// roll. Names with no card data are left out.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public CardDispensor(string[] cardNames)
            {
                cardDict = new Dictionary<CardRarity, List<string>>();
                foreach (var cardName in cardNames)
                {
                    var cardData = ZenviRen.Data.DB.CardDataRepository.GetCardData(cardName);
                    if (cardData == null)
                        continue;

                    if (!cardDict.TryGetValue(cardData.rarity, out var names))
                    {
                        names = new List<string>();
                        cardDict.Add(cardData.rarity, names);
                    }
                    names.Add(cardName);
                }
            }
        }
    }
}
