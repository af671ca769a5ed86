/*
 * Removes a card from a player's library by id when executed. The library is checked for the card
 * first, so an id it does not hold changes nothing.
 */
using EvtaRel.Duel.Execution;
using System.Runtime.CompilerServices;

using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    public class RemoveLibraryCard : ExecutionBase
    {
        [JsonProperty]
        public readonly PlayerNo PlayerNo;

        [JsonProperty]
        public readonly int CardId;

        /// <summary>
        /// Carried in the serialized record; Execute does not read it.
        /// </summary>
        [JsonProperty]
        public readonly bool IsShot;
        public RemoveLibraryCard(PlayerNo playerNo, int cardId, bool isShot) { this.PlayerNo = playerNo; this.CardId = cardId; this.IsShot = isShot; }
        #region execute
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            Player player = duel.GetPlayer(this.PlayerNo);
            Library library = player.GetLibrary();
            CardDesc libraryLastCard = library.FindCardById(this.CardId);
            if (libraryLastCard != null)
            {
                library.RemoveCard(this.CardId);
            }
        }
        #endregion
    }
}
