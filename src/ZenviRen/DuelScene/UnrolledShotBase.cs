/*
 * Merges a shot for each SetCharacterHp execution back to back from a given time. It removes those
 * executions from the list, so the caller keeps only the rest.
 */
using System.Collections.Generic;
using UnityEngine;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;


namespace ZenviRen.DuelScene
{
    public abstract class UnrolledShotBase : TriggerShotBase
    {
        protected UnrolledShotBase()
        {
        }

        protected UnrolledShotBase(ZenviRen.Data.TriggerPresentationData trigger) : base(trigger)
        {
        }

        #region SetCharacterHPShot
        protected void MakeSetCharacterHPShotAt(float time, List<IExecution> executions, Duel duel)
        {
			// This is a local cursor that each merge advances; the caller's time value is not
			// updated.
			float setCharacterHpTime = time;
            // Walks forwards and steps the index back after RemoveAt so no item is skipped.
            for (int i = 0; i < executions.Count; i++)
            {
                var setCharacterHp = executions[i] as SetCharacterHp;
				if (setCharacterHp == null) continue;
				MakeShotAndMerge(setCharacterHp, duel, ref setCharacterHpTime);
				executions.RemoveAt(i--);
            }
        }
        #endregion
    }
}
