/*
 * A trigger shot whose constructor records no messages and adds no duration for the given duel and
 * executions.
 */
using System.Collections.Generic;
using EvtaRel;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    internal class HelaLeaderSkillShot : TriggerShotBase
    {
        public HelaLeaderSkillShot(EvtaRel.Duel.Duel duel, List<IExecution> executions)
        {
        }
    }
}
