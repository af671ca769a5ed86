/*
 * Adds a way to look up the shot for a single execution and merge it at a moving time cursor. It
 * also keeps the trigger presentation data passed to the constructor for subclasses to use.
 */
using UnityEngine;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public abstract class TriggerShotBase : PresentationShotBase
    {
        /// <summary>
        /// The trigger's presentation data, kept when the shot is built from it.
        /// </summary>
        protected readonly ZenviRen.Data.TriggerPresentationData triggerPresentationData;

        protected TriggerShotBase()
        {
        }

        protected TriggerShotBase(ZenviRen.Data.TriggerPresentationData trigger)
        {
            triggerPresentationData = trigger;
        }

        protected void MakeShotAndMerge(
            IExecution execution, Duel duel, ref float refDuration)
        {
            if (execution == null)
            {
                Debug.LogError("Execution이 null입니다");
                return;
            }

            if (duel == null)
            {
                Debug.LogError("duel이 null입니다");
                return;
            }

            // When the query finds a shot, its messages go in at refDuration and the cursor moves
            // to the shot's end, so repeated calls lay shots back to back. On null input or no
            // match, the cursor stays where it is.
            var query = new PresentationShotFactoryBase.QueryShot(execution, duel);
            if (query.Query())
            {
                refDuration = Merge(query.Shot, refDuration);
            }
        }
    }
}
