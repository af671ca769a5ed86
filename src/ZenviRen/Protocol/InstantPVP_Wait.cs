/*
 * Defines the messages for waiting for an instant PVP match: the argument picks a deck by index
 * and states a PVP version string, and the return carries a user document patch.
 */
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class InstantPVP_Wait
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public InstantPVP_Wait()
    {
    }

    public class Arg : IJsonMessage
    {
        /// <summary>
        /// Not range-checked here.
        /// </summary>
        public int deckIndex;
        public string pvpVersion;
        public Arg(int deckIndex, string pvpVersion)
        {
            this.deckIndex = deckIndex;
            this.pvpVersion = pvpVersion;
        }
    }

    public class Ret : IJsonMessage
    {
        public DocumentPatch userPatch;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Ret(
            DocumentPatch userPatch
            )
        {
            this.userPatch = userPatch;

        }
    }
}

} // namespace ZenviRen.Protocol
