using EvtaRel;
using Melvezo;

namespace ZenviRen.DuelScene
{
    public static class MyPlayerHand
    {
        /// <summary>
        /// The character image of a player's leader in the running duel is named after the leader.
        /// </summary>
        public static string GetRetainerTextureName(PlayerNo playerNo)
        {
            return GameSystem.FindModule<DuelModule>().Duel.GetPlayer(playerNo).Leader.Name;
        }
    }
}
