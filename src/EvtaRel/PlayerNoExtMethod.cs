/*
 * Helpers on PlayerNo for a two-player game. One finds the opponent of a player, and the other
 * checks whether a value names one of the two players.
 */
namespace EvtaRel
{
    public static class PlayerNoExtMethod
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static PlayerNo GetOppositePlayerNo(this PlayerNo playerNo)
        {
            // Every value other than Player1 maps to Player1, including values that IsPlayer
            // rejects.
            return playerNo == PlayerNo.Player1 ? PlayerNo.Player2 : PlayerNo.Player1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsPlayer(this PlayerNo playerNo)
        {
            return playerNo == PlayerNo.Player1 || playerNo == PlayerNo.Player2;
        }
    }

}
