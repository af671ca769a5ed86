/*
 * Declares trigger messages and shots, plus a shot that lays out a FearOfDeath effect over four
 * board areas. FearOfDeathMessageShot turns each HP-change execution into a shot keyed by the
 * affected card's slot, then sorts the targets into groups around four fixed anchor slots. For
 * each anchor it posts one area message and, after the basic trigger interval, starts that group's
 * HP shots together.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// These message and shot pairs are empty markers that carry nothing beyond their base types.
    /// </summary>
    public class LivingFlameMessage : TriggerPresentationMessageBase { }

    public class LivingFlameShot : TriggerShotBase
    {
    }

    public class OdinForceMessage : TriggerPresentationMessageBase { }

    public class OdinForceShot : TriggerShotBase
    {
    }

    public class HeimdallsClairvoyanceMessage : TriggerPresentationMessageBase { }

    public class HeimdallsClairvoyanceShot : TriggerShotBase
    {
    }

    public class FearOfDeathMessage : TriggerPresentationMessageBase { public Slot Area; }

    public class FearOfDeathMessageShot : UnrolledShotBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FearOfDeathMessageShot(Duel duel, TriggerPresentationData triggerData, string fromName, List<Slot> targets, List<EvtaRel.Duel.Execution.IExecution> innerExecutions) : base()
        {
            // Holds the HP shots built below; each target later looks up its own slot here.
            var shots = new EnumDictionary<SlotEnum, PresentationShotBase>();

            var data = Melvezo.GameSystem.FindModule<BattlefieldModule>();

            var interval = PresentationTimingConstants.TriggerBasic;

            // 内部ExecutionからShotを作る
            foreach (var execution in innerExecutions)
            {
                // Executions whose factory query fails get no shot, and neither does any execution
                // that is not SetCharacterHp.
                var query = new PresentationShotFactoryBase.QueryShot(execution, duel);
                if (query.Query() == false) continue;

                // HP変化以外は個別行わない
                if ((execution as EvtaRel.Duel.Execution.SetCharacterHp) == null) continue;

                var hpExecution = execution as EvtaRel.Duel.Execution.SetCharacterHp;

                // The shot is keyed by the slot that currently holds the card the HP change
                // applies to.
                var slotEnum = data.GetSlot(hpExecution.CardId).SlotEnum;
                shots.Add(slotEnum, query.Shot);
            }
            {
                // 対象になるカードが謎に残ってることがたまにあるので除外
                targets.RemoveAll(t => t.Character == null);

                // 置く場所
                SlotEnum[] setSlotEnums = { SlotEnum.Slot4, SlotEnum.Slot11, SlotEnum.Slot5, SlotEnum.Slot10, };

                // 位置ごとに配置する
                for (int i = 0; i < setSlotEnums.Length; ++i)
                {
                    // targets is the caller's list and is changed in place: targets with no
                    // character are dropped above, and every grouped target is removed here.
                    List<Slot> groupingTargets = new List<Slot>();

                    //  デイリーミッションでエラーが出たためsetSlotEnumsの対象スロットを除く
                    for (int j = targets.Count - 1; j >= 0; j--)
                    {
                        // A target joins this anchor's group when its Index equals the anchor's
                        // index, one above it, or three or two below it. It is then removed, so
                        // each target lands in at most one group: the first anchor it matches.
                        if (targets[j].Index == setSlotEnums[i].GetIndex() || targets[j].Index == setSlotEnums[i].GetIndex() + 1 ||
                            targets[j].Index == setSlotEnums[i].GetIndex() - 3 || targets[j].Index == setSlotEnums[i].GetIndex() - 2)
                        {
                            groupingTargets.Add(targets[j]);
                            targets.Remove(targets[j]);
                        }
                    }



                    //  配置
                    messages.Add(duration, new FearOfDeathMessage()
                    {
                        Trigger = triggerData,
                        Targets = groupingTargets,
                        Area = data.GetSlot(setSlotEnums[i]),
                    });

                    // Each anchor posts its area message and adds the interval even when its group
                    // is empty, so the shot lasts at least four intervals.
                    duration += interval;

                    float startTime = duration;

                    // HP変化を入れる
                    foreach (var target in groupingTargets)
                    {
                        PresentationShotBase shot;
                        // A target with no HP shot for its slot appears only in the area message.
                        if (shots.TryGetValue(target.SlotEnum, out shot))
                        {
                            // All HP shots of an area start together; duration ends at the
                            // longest of them.
                            duration = Mathf.Max(duration, Merge(shot, startTime));
                        }
                    }
                }
            }
        }

    }
}
