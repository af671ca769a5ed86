using System;
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using UnityEngine;
using Object = System.Object;

namespace ZenviRen.DuelScene
{

    partial class TriggerShotModule : TriggerShotModuleBase
    {

        #region MessageHandle

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls OnHitPunisher, a step method whose body the code does not hold.
        [Melvezo.Handler]
        void PunisherHandle(PunisherTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var easing = msg.Trigger.TriggerEasing;
            var fromCharacter = msg.From.Character;

            DOVirtualEx.DelayedCallFix(timing["ShotStartTime"],()=>
            {
                //파니셔가 때림
                OnHitPunisher(msg, fromCharacter);
            });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls OnHitKickedOut/OnSlotBreakKickedOut/OnSlotBreakKickedOut2, step methods whose bodies the code does not hold.
        [Melvezo.Handler]
        void KickedOutHandle(KickedOutTriggeMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DOVirtualEx.DelayedCallFix(timing["HitStartTime"],()=>
            {
                //킥드아웃이 때림
                OnHitKickedOut(msg);
            });
            // Both slot-break steps share SlotBreakStartTime and are scheduled in this order.
            DOVirtualEx.DelayedCallFix(timing["SlotBreakStartTime"],()=>
            {
                //킥드아웃 파괴1
                OnSlotBreakKickedOut(msg);
            });
            DOVirtualEx.DelayedCallFix(timing["SlotBreakStartTime"],()=>
            {
                //킥드아웃 파괴2
                OnSlotBreakKickedOut2(msg);
            });

        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls OnEffectRaid/OnEffectRaidRightLeft, step methods whose bodies the code does not hold.
        [Melvezo.Handler]
        void RaidandCaptureHandle(RaidandCaptureTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"],()=>
            {
                OnEffectRaid(msg);
            });
            DOVirtualEx.DelayedCallFix(timing["SideEffect"],()=>
            {
                OnEffectRaidRightLeft(msg);
            });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls OnDelayedArrow2, a step method whose body the code does not hold.
        [Melvezo.Handler]
        void ShapShootersArrowHandle(SharpshootersArrowTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            var presData = msg.Trigger.ProjectileData.GetData(ProjectileType.Firearm);
            // The firearm projectile data is given ArrowDuration once here, so every arrow in the
            // loop below shares that flight time.
            presData.SetDuration(timing["ArrowDuration"]);

            // 시퀀스
            var seq = DOTween.Sequence();
            seq.AppendIntervalFix(timing["ArrowStartTime"]);


            // The arrows are chained in one sequence instead of separate delayed calls, so target
            // n fires at ArrowStartTime plus n times ArrowDelay; with a start of 0.5 and a delay
            // of 0.2 the third target fires at 0.9.
            foreach (var targetSlot in msg.Targets)
            {
                // targetSlot is the foreach variable, which C# 5 and later captures per iteration,
                // so each callback keeps its own slot.
                seq.AppendCallbackFix(()=>
                {
                    OnDelayedArrow2(msg, presData, targetSlot);

                });
                seq.AppendIntervalFix(timing.GetOrDefault("ArrowDelay", 0f));
            }

        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls OnDelayedArrow2/OnEffectOn, step methods whose bodies the code does not hold.
        [Melvezo.Handler]
        void OnHandle(TargetLockedTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            var presData = msg.Trigger.ProjectileData.GetData(ProjectileType.Firearm);
            presData.SetDuration(timing["ArrowDuration"]);

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"],()=>
            {

                OnEffectOn(msg);
            });
            // 시퀀스
            var seq = DOTween.Sequence();
            seq.AppendIntervalFix(timing["ArrowStartTime"]);
            foreach (var targetSlot in msg.Targets)
            {
                seq.AppendCallbackFix(()=>
                {
                    OnDelayedArrow2(msg, presData, targetSlot);

                });
                seq.AppendIntervalFix(timing.GetOrDefault("ArrowDelay", 0f));
            }
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls AddCharacterEffect/RotateCharacter and Character.ModeMachine, step methods whose bodies the code does not hold.
        [Melvezo.Handler]
        void OnHandle(DoctorStrangeTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], ()=>
            {
                AddCharacterEffect(msg.From, prefab["EffectPrefabName"]);
            });
            DOVirtualEx.DelayedCallFix(timing["SlotStartTime"],()=>
            {
                RotateCharacter(msg.From);
            });
            DOVirtualEx.DelayedCallFix(timing["SlotEndTime"],()=>
            {
                msg.From.Character.ModeMachine.PlayMode("ident_01");
            });
            // PlayMode("ident_01") runs at SlotEndTime and again at the trigger's Duration, so the
            // character returns to that mode even when SlotEndTime comes earlier than the full
            // duration.
            DOVirtualEx.DelayedCallFix(msg.Trigger.Duration,()=>
            {
                msg.From.Character.ModeMachine.PlayMode("ident_01");
            });
        }
#endif
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls PlaceItem, a step method whose body the code does not hold.
        [Melvezo.Handler]
        void AsgardianHerbsHandle(AsgardianHerbsTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"],()=>
            {
                PlaceItem(msg.From.Character);
            });

        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls AddCardEffect, a step method whose body the code does not hold.
        [Melvezo.Handler]
        void OnHandle(AncientOneTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"],()=>
            {
                AddCardEffect(msg.From, prefab["EffectPrefabName"], timing["Duration"]);
            });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls OnEffectFlameOfTheFaltine, a step method whose body the code does not hold.
        [Melvezo.Handler]
        void OnHandle(FlamesOfTheFaltineTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"],()=>
            {
                OnEffectFlameOfTheFaltine(msg);
            });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls PlayHeal, a step method whose body the code does not hold.
        [Melvezo.Handler]
        void OnHandle(RegenerativeSporeTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"],()=>
            {
                PlayHeal(msg.From.Character);
            });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls RandomHealIntervalM/IntervalRandomDamageM, step methods whose bodies the code does not hold.
        [Melvezo.Handler]
        void SimpleRandomAttackWithIntervalMHandle(SimpleRandomAttackWithIntervalMessage msg)
        {
            // The targets are shuffled in place before any delayed call runs, so both the self
            // effect and the damage pass see the same random order.
            msg.Targets.Shuffle();
            var timing = msg.Trigger.TriggerTiming;

            // The self effect needs a source, so it is scheduled only when From is set; the damage
            // pass runs either way.
            if (msg.From != null)
            {
                DOVirtualEx.DelayedCallFix(timing["SelfEffectStartTime"],()=>
                {
                    RandomHealIntervalM(msg);
                });
            }
            // A negative EffectStartTime is clamped to 0, so the damage pass then starts
            // immediately instead of being given a negative delay.
            DOVirtualEx.DelayedCallFix(Mathf.Max(timing["EffectStartTime"], 0f),()=>
            {
                IntervalRandomDamageM(msg);
            });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls PlayHealRandomColor, a step method whose body the code does not hold.
        [Melvezo.Handler]
        void GuideToTheAfterlifeHandle(GuideToTheAfterlifeTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"],()=>
            {
                PlayHealRandomColor(msg.From.Character);
            });
        }
#endif

        [Melvezo.Handler]
        void PhalanxVirusHadle(PhalanxVirusTriggerMessage msg)
        {
            // This handler schedules nothing: the start effect and the damage play at once for
            // every character found on the target slots.
            foreach (var c in GetCharacterFromTargetSlots(msg.Targets))
            {
                EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_PhalanxVirus_Start", c.BillboardTransform, true, null, null, false);
                CharacterPlayDamaged(c, msg.Trigger.HitData);
            }
        }

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls OnEffectSworm/OnHitSworm, step methods whose bodies the code does not hold.
        [Melvezo.Handler]
        void OnHandle(HydrasElectromagneticExplosiveTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"],()=>
            {
                OnEffectSworm(msg);
            });
            DOVirtualEx.DelayedCallFix(timing["HitStartTime"],()=>
            {
                OnHitSworm(msg);
            });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls OnEffectBomb, a step method whose body the code does not hold.
        [Melvezo.Handler]
        void OnHandle(PumpkinBombDeliveryTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            List<Slot> leftTargets = new List<Slot>();
            List<Slot> rightTargets = new List<Slot>();

            //타겟의 마지막 열
            var maxColumn = msg.Targets.Max(c=>c.Column);
            foreach (var t in msg.Targets)
            {
                if (t.Column >= maxColumn)
                    rightTargets.Add(t);
                else
                    leftTargets.Add(t);
            }

            // Each bomb is wrapped in its own inner sequence of callback plus interval, so
            // appending them to seq2 plays the bombs one after another, spaced BombInterval apart.
            Action<Sequence, Slot, bool> makeBomb = (seq, slot, direction) =>
            {
                Sequence innerSequence = DOTween.Sequence();
                innerSequence.AppendCallbackFix(() =>
                {
                    OnEffectBomb(msg, slot, direction);
                });
                innerSequence.AppendInterval(timing.GetOrDefault("BombInterval", 0f));

                seq.Append(innerSequence);
            };

            // seq2 is built inside the delayed call, so the bomb chain starts only at
            // EffectStartTime and all left-side bombs fire before any right-side bomb.
            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"],()=>
            {
                var seq2 = DOTween.Sequence();

                foreach (var slot in leftTargets)
                {
                    makeBomb(seq2, slot, false);
                }
                foreach (var slot in rightTargets)
                {
                    makeBomb(seq2, slot, true);
                }
            });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls OnEffectChainLightning, a step method whose body the code does not hold.
        [Melvezo.Handler]
        void OnHandle(ChainLightningTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            // Indexing Targets[0] throws when the target list is empty, even though the value is
            // not used afterwards.
            var firstTarget = msg.Targets[0];

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"],()=>
            {
                OnEffectChainLightning(msg);
            });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls OnEffectLightningFirst/OnEffectLightningSecond, step methods whose bodies the code does not hold.
        [Melvezo.Handler]
        void OnHandle(LightningStormTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var firstTarget = msg.Targets[0];
            // maxLength ends as the largest column key in SortedTargets, or stays -999 when
            // SortedTargets is empty.
            var maxLength = -999;
            foreach (var column in msg.SortedTargets.Keys)
            {
                maxLength = maxLength >= column ? maxLength : column;
            }

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], ()=>
            {
                OnEffectLightningFirst(msg);
            });
            DOVirtualEx.DelayedCallFix(timing["SecondEffectStartTime"],()=>
            {
                OnEffectLightningSecond(msg);
            });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls ProcessEffect/HitEffect/OnEffectCardTarget, step methods whose bodies the code does not hold.
        [Melvezo.Handler]
        void OnHandle(EnchantressAmoraTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            var character = msg.From.Character;
            // The hand position, the opponent hand pivot and the side check are read now, when the
            // message arrives, and the delayed steps use those captured values.
            var handPos = GetPivotPositionAt(character.BillboardTransform, prefab["Pivot"]);
            var hud = msg.BattlefieldBoard;
            var bf = GameSystem.FindModule<BattlefieldModule>();

            var oppHand = Root.FindChildByName("OpponentPlayerHandPivot");
            // The effect's side is decided by comparing the source card's controller with the
            // local player number from BattlefieldModule.
            var isFromMyPlayer = msg.From.Character.Card.Controller == bf.MyPlayerNo;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"],()=>
            {
                ProcessEffect(msg, prefab, character, handPos, hud, bf, oppHand, isFromMyPlayer);
            });
            DOVirtualEx.DelayedCallFix(timing["ShootStartTime"],()=>
            {
                HitEffect(msg, timing, prefab, character);
            });
            DOVirtualEx.DelayedCallFix(timing["CardEffectStartTime"],()=>
            {
                OnEffectCardTarget(msg, timing);
            });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls HitDestroyer, a step method whose body the code does not hold.
        [Melvezo.Handler]
        void OnHandle(DestroyerTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            var fromCharacter = msg.From.Character;
            var fromBillboard = msg.From.Character.BillboardTransform;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"],()=>
            {
                HitDestroyer(prefab, fromCharacter, fromBillboard);
            });
        }
#endif
        #endregion

    }
}
