/*
 * Plays a rewind trigger that white-blinks its targets, then replays the execution's steps in list
 * order from the trigger's RemoveStartTime rather than from its end. Removals become
 * RemoveCharacterMessage entries with PlayPresentation off, recruit scripts get a recruit shot
 * using the default appear animation, and everything else goes through MakeShotAndMerge. The list
 * is emptied afterwards.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.Presentation;
using PresentationShotFactory = ZenviRen.DuelScene.PresentationShotFactoryBase;
using EvtaRel.Duel.Scenario;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    public class RewindTimeTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class RewindTimeTriggerShot : TriggerShotBase
    {
        public RewindTimeTriggerShot(TriggerPresentationData trigger, List<Slot> targets, TriggerExecution execution, Duel duel)
        {
            messages.Add(duration, new TriggerStartEffect
            {
                WhiteBlinkList = targets,
                Trigger = trigger
            });

            messages.Add(duration, new RewindTimeTriggerMessage
            {
                Targets = targets,
                Trigger = trigger
            });
            // Duration moves only to RemoveStartTime and never by trigger.Duration, so removals
            // and recruits may start while the trigger is still playing.
            duration += trigger.TriggerTiming["RemoveStartTime"];

            foreach (var item in execution.Executions)
            {
                var removeCharacter = item as RemoveCharacter;
                var recruitCharacterScript = item as RecruitCharacterScript;
                if (removeCharacter != null)
                {
                    messages.Add(duration, new RemoveCharacterMessage()
                    {
                        CardID = removeCharacter.CardId,
                        SlotEnum = removeCharacter.SlotEnum,
                        PlayPresentation = false,
                    });
                }
                //和集屬性消滅迴歸：因和集效果導致是召喚到場，因此需要呼叫召喚效果曲語
                else if (recruitCharacterScript != null)
                {
                    // The recruited card's data comes from the duel by id, and its animation from
                    // the shared Default presentation's Appear data rather than from the card's
                    // own data.
                    var cardDesc = duel.FindCardDesc(recruitCharacterScript.CardId);
                    var appear = CardDataRepository.GetCardPresentationData("Default").Common.Appear;
                    var shot = new RecruitCharacterScriptTriggerShot(duel: duel,
                                                                    slotEnum: recruitCharacterScript.SlotEnum,
                                                                    card: cardDesc,
                                                                    trigger: appear,
                                                                    kura: true,
                                                                    delayPerSec: appear.Duration);
                    // Removals never change duration, so consecutive removals share one key; a
                    // recruit resets duration to whatever Merge returns.
                    duration = Merge(shot, duration);
                }
                else
                {
                    //回放其他指令，如傷害治療HP增減
                    MakeShotAndMerge(item, duel, ref duration);
                }

            }

            // Every step was replayed above, and the caller's list is left empty.
            execution.Executions.Clear();
        }
    }
}
