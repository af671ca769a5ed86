/*
 * Abstract base for combat leader messages, each carrying the combat presentation data; only
 * subclasses can construct it.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    public abstract class CombatLeaderMessageBase : PresentationMessageBase
    {
        public CombatPresentationData Data;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected CombatLeaderMessageBase()
        { }
    }
}
