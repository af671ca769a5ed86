/*
 * Queues one message that makes each player's matched slots glow, with one danger flag per player.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;
using System.Collections.Generic;

namespace ZenviRen.DuelScene
{
    class SlotMatchShot : PresentationShotBase
    {
        public SlotMatchShot(Duel duel, HashSet<SlotEnum> p1Matched, HashSet<SlotEnum> p2Matched, bool p1Danger, bool p2Danger)
        {
            // Both sets go in by reference, so changes the caller makes afterwards appear in the
            // message.
            messages.Add(duration, new SetGlowMatchedSlotMessage()
            {
                P1Matched = p1Matched,
                P2Matched = p2Matched,
                P1Danger = p1Danger,
                P2Danger = p2Danger
            });
        }
    }
}
