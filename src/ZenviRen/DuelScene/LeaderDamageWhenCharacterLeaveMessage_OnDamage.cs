/*
 * Message holding the source slot, the leader that is hit and the trigger data for leader damage
 * when a character leaves.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    public class LeaderDamageWhenCharacterLeaveMessage_OnDamage : PresentationMessageBase
    {
        public Slot From;
        public Leader Leader;

        public TriggerPresentationData Trigger;
    }
}
