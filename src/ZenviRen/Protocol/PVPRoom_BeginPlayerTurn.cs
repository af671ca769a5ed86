/*
 * Announces the start of a player's turn in a PVP room: the argument identifies the user by a long
 * id and gives the turn as an int, and the return is empty.
 */
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class PVPRoom_BeginPlayerTurn
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public PVPRoom_BeginPlayerTurn()
    {
    }

    public class Arg : IJsonMessage
    {
        public long userId;
        public int turn;
        public Arg(long userId, int turn)
        {
            this.userId = userId;
            this.turn = turn;
        }
    }

    public class Ret : IJsonMessage
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Ret()
        {
        }
    }
}

} // namespace ZenviRen.Protocol
