/*
 * Moves the named cards to the top of one player's library, keeping list order so that the first
 * name ends up on top.
 */
using System.Collections.Generic;
using Newtonsoft.Json;


namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// 指定された山札の一番上を指定されたカードにする.
    /// </summary>
    class SetLibraryTopScript : ExecutionBase
    {
        [JsonConstructor]
        public SetLibraryTopScript(PlayerNo playerNo, List<string> cardNames)
        {
            this.PlayerNo = playerNo;
            this.cardNames = cardNames;
        }
        
        public override void Execute(Duel duel)
        {
            var player = duel.GetPlayer(this.PlayerNo);
            var library = player.GetLibrary();

            // Iterating from the last name and inserting each card at index 0 leaves the list's
            // order on top. For example, names [A, B] insert B, then A, giving A, B, then the
            // rest. Names not found in the library are skipped.
            for (int i = this.cardNames.Count - 1; i >= 0; i--)
            {
                var cardName = this.cardNames[i];
                var card = library.FindCardByName(cardName);
                if( card != null )
                {
                    library.RemoveCard(card.CardId);
                    library.Insert(0, card);
                }
            }
        }

        [JsonProperty] public readonly PlayerNo PlayerNo;

        [JsonProperty] private readonly List<string> cardNames;
    }
}
