/*
 * Message for the Hela trigger, carrying the leaders it targets rather than slots.
 */
using ZenviRen.Presentation;

using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    public class HelaTriggerMessage : TriggerPresentationMessageBase
    {
        public System.Collections.Generic.List<Leader> LeaderTargets;

        
    }
}
