/*
 * Plays a trigger that white-blinks its targets and carries resource-count changes in its message,
 * then replays the execution's own steps after the trigger's length. Removals become
 * RemoveCharacterMessage entries with PlayPresentation off, and every other step goes through
 * MakeShotAndMerge, which takes duration by ref. The execution list is emptied at the end.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class BackInCryostasisTriggerMessage : TriggerPresentationMessageBase
    {
        public List<SetPlayerResourceCount> SetResources;
    }

    public class BackInCryostasisTriggerShot : TriggerShotBase
    {
        public BackInCryostasisTriggerShot(TriggerPresentationData trigger, List<Slot> targets,
            List<SetPlayerResourceCount> setResources,
            TriggerExecution execution, Duel duel)
        {
            messages.Add(duration, new TriggerStartEffect
            {
                WhiteBlinkList = targets,
                Trigger = trigger
            });

            messages.Add(duration, new BackInCryostasisTriggerMessage
            {
                Targets = targets,
                Trigger = trigger,
                SetResources = setResources,
            });
            // Advancing before the loop keys the replayed steps after the trigger animation
            // instead of on top of it.
            duration += trigger.Duration;

            foreach (var item in execution.Executions)
            {
                var removeCharacter = item as RemoveCharacter;
                if (removeCharacter != null)
                {
                    messages.Add(duration, new RemoveCharacterMessage
                    {
                        CardID = removeCharacter.CardId,
                        SlotEnum = removeCharacter.SlotEnum,
                        PlayPresentation = false,
                    });
                }
                else
                {
                    //回放其他指令，如傷害治療HP增減
                    MakeShotAndMerge(item, duel, ref duration);
                }

            }

            // Each step has been replayed above, and the caller's list is left empty afterwards.
            execution.Executions.Clear();
        }
    }
}
