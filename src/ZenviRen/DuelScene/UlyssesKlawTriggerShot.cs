/*
 * A plain leader combat shot with hit blinking on the targets and no trigger-specific messages or
 * timing. Everything comes from the base and the leader combat data.
 */
using ZenviRen.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Presentation;
using System.Collections.Generic;
using System.Linq;

namespace ZenviRen.DuelScene
{
    public class UlyssesKlawTriggerShot : CombatTriggerShotBase
    {
        public UlyssesKlawTriggerShot(Slot from, List<Slot> targets) : base(from, targets, hitBlink: true)
        {
        }

        protected override CombatPresentationData GetCombatPresentationData()
        {
            return GetData(CombatDataType.Leader);
        }
    }
}
