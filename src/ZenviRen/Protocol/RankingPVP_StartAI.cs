/*
 * Starts a ranking PVP duel against the AI with the deck at the given index; the return gives a
 * document patch, room info and the duel serialized as a string, like resuming a duel.
 */
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class RankingPVP_StartAI
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public RankingPVP_StartAI()
    {
    }

    public class Arg : IJsonMessage
    {
        public int deckIndex;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Arg(
            int deckIndex
            )
        {
            this.deckIndex = deckIndex;

        }
    }

    public class Ret : IJsonMessage
    {
        public DocumentPatch userPatch;
        public PVPRoomInfo roomInfo;
        public string serializedDuel;
    }
}

} // namespace ZenviRen.Protocol
