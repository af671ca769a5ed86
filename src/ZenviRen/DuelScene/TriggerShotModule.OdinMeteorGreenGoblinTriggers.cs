namespace ZenviRen.DuelScene
{
    using ZenviRen.CommonTools;
    using static ZenviRen.Data.DB;
    using ZenviRen.Presentation;
    using EvtaRel;
    using EvtaRel.Data;
    using EvtaRel.Duel;
    using Melvezo;
    using DG.Tweening;
    using IxmeZa;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    internal partial class TriggerShotModule : TriggerShotModuleBase
    {
        #region TriggerCallback
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls HitData/SlotCharacter/播放加护符特效/播放附加属性贴图/播放本体特效/震动格子/播放击中, step functions of another presentation model whose bodies this code does not hold.
        [Handler]
        private void OnHandle(DevilDinosaurTriggerMessage msg)
        {
            // Every lookup into a timing dictionary throws KeyNotFoundException if the trigger
            // data lacks that key, which happens when the delayed call is set up, not when it
            // fires.
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Ease easing = msg.Trigger.TriggerEasing;
            HitData hitData = msg.Trigger.HitData;
            SlotCharacter fromCharacter = msg.From.Character;

            float duration = hitData.Duration;
            var setStrength = hitData.ShakeStrength;
            var setVibrato = hitData.ShakeVibrato;

            // The effect, the slot shake and the hit are scheduled independently from now, so
            // their order is decided only by the three configured times.
            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {
                 播放加护符特效(easing, fromCharacter.CharacterCenterTransform);
                 播放附加属性贴图(fromCharacter.AttributeTextureHolder, duration);
                 播放本体特效(fromCharacter.FigureImageTransform, duration);
            });

            DOVirtualEx.DelayedCallFix(timing["SlotShakeStartTime"], () =>
            {
                 震动格子(fromCharacter.FigureImageTransform, duration, easing, setStrength, setVibrato);
            });

            DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () =>
            {
                 播放击中(easing, msg.Targets);
            });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TriggerPrefabs/白色防护罩/展示护盾/播放护盾展示特效, step functions of another presentation model whose bodies this code does not hold.
        [Handler]
        private void OnHandle(OdinTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            TriggerPrefabs prefabs = msg.Trigger.TriggerPrefab;

            // The shield, the slot overlay and the front show effect are staggered by separate
            // configured times; each looks up its prefabs by name when it fires.
            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {
                白色防护罩(prefabs, msg.Targets);
            });

            DOVirtualEx.DelayedCallFix(timing["SlotTime"], () =>
            {
                展示护盾(prefabs["WhiteSlot"].Prefab, prefabs["XRay"].Prefab, msg.Targets);
            });

            DOVirtualEx.DelayedCallFix(timing["SlotFrontTime"], () =>
            {
                播放护盾展示特效(prefabs["Show"].Prefab, msg.Targets);
            });
        }
#endif

        [Handler]
        private void LivingFlame(LivingFlameMessage msg)
        {
            DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_EternityFlame", UiLayers);
        }

        [Handler]
        private void OdinForce(OdinForceMessage msg)
        {
            DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_ETC_OdinPower", UiLayers);
        }

        [Handler]
        private void HeimdalClairvoyance(HeimdallsClairvoyanceMessage msg) 
        {
            DirectorTool.PlayOnce("Prefabs/FX/Fx_SimpleFadeOutLong", UiLayers);
        }

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls HitData/shotHelaEyeWarning/shotHelaEye/playBeAttackedEffect, step functions of another presentation model whose bodies this code does not hold.
        [Handler]
        private void OnHandle(FearOfDeathMessage msg)
        {
            GameObject prefab = msg.Trigger.TriggerPrefab;

            string warningPrefabPath = "Prefabs/FX/Fx_Duel_Hela_Attack_Slot";
            string prefabPath = "Prefabs/FX/Fx_Duel_Hela_Attack_ToLayer";
            // Uses the common hit settings from the presentation data looked up with an empty key,
            // not data of the triggering card.
            HitData hitData = CardDataRepository.GetCardPresentationData(string.Empty).Common.Hit;
            Slot toSlot = msg.Area;
            List<Slot> targets = msg.Targets;

            // Warning on the target area, then the attack 0.3s later, then the hit reaction
            // another 0.3s after that. The hit count passed on is the number of targets.
            Sequence seq = DOTween.Sequence();

            seq.AppendCallbackFix(() => { shotHelaEyeWarning(warningPrefabPath, toSlot, hitData); });
            seq.AppendIntervalFix(0.3f);

            seq.AppendCallbackFix(() => { shotHelaEye(prefabPath, toSlot, hitData); });
            seq.AppendIntervalFix(0.3f);

            seq.AppendCallbackFix(() => { playBeAttackedEffect(prefab, hitData, toSlot, targets.Count); });

            Holder.Add(seq);
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls playUnityEvent, step functions of another presentation model whose bodies this code does not hold.
        [Handler]
        private void OnHandle(FirstAidTriggerMessage msg)
        {
            Sequence seq = DOTween.Sequence();
            GameObject prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;

            // The heal effect waits "HealStart" seconds from the start of the sequence.
            seq.AppendIntervalFix(timing["HealStart"]);
            seq.AppendCallbackFix(() => { playUnityEvent(prefab); });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls playPartnerEffect/Note/shardSharingHeal, step functions of another presentation model whose bodies this code does not hold.
        [Handler]
        private void OnHandle(CleaTriggerMessage msg)
        {
            GameObject prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => 
            {
                playPartnerEffect(prefab);
            });

            DOVirtualEx.DelayedCallFix(timing["HealStartTime"], () => {
                // The heal settings are read when the delayed call fires, not when the message is
                // handled.
                Note healInfo = msg.Trigger.TriggerEasing;
                shardSharingHeal(healInfo.HealAmount, healInfo.HealType, healInfo.healEffectTiming);
            });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls SlotCharacter/CombinedWillpower/TriggerPresentationData.TriggerPower, step functions of another presentation model whose bodies this code does not hold.
        [Handler]
        private void OnHandle(CombinedWillpowerTriggerMessage msg)
        {
            string characterEffectPath = "Prefabs/FX/Fx_Duel_CombinedWillpower";
            string uiEffectPath = "Prefabs/FX/Fx_Duel_CombinedWillpower_UI";
            // Characters are resolved from the target slots now; the effect later runs on this
            // captured list.
            List<SlotCharacter> characters = GetCharacterFromTargetSlots(msg.Targets);

            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => 
            {
                characters.ForEach(character =>
                {
                    // Each character gets its own character effect and UI effect callbacks, paired
                    // with the trigger power.
                    CombinedWillpower(character, msg.Trigger.TriggerPower, () => playCharacterFx(characterEffectPath, character),()=> playUiFx(uiEffectPath));
                });
            });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls Battlefield.Row/Battlefield.Column/shotMeteorStrikeOnOneSection/skillName/TriggerPresentationData.TriggerPower/DriftStarStrikeMeteorStrikeInfo/EnemySlotEnum/Slot.CharacterBelongPlayerEnum, ..., step functions of another presentation model whose bodies this code does not hold.
        [Handler]
        private void Onhandle(MeteorStrikeTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Ease easePosition = msg.Trigger.TriggerEasing;
            Vector2 slotSize = Slot.GetSize();
            // Only the column extent feeds the meteor rows below; it is half the board height in
            // slot units times the slot height.
            float rowMax = Battlefield.Row / 2f * slotSize.x;
            float columnMax = Battlefield.Column / 2f * slotSize.y;

            // Wraps the per-section shot so every meteor shares the one easing read from the
            // trigger.
            Action<int, int> makeMeteorStrikeOnSection = (projectileStartPositionX, projectileStartPositionY) =>
            {
                shotMeteorStrikeOnOneSection(projectileStartPositionX, projectileStartPositionY, easePosition);
            };

            DOVirtualEx.DelayedCallFix(timing["MeteorStartTime"], () =>
            {
                skillName();

                Sequence seq = DOTween.Sequence();
                // Truncated to int, so the middle row is rounded down towards zero before the
                // meteors are placed on it.
                int columnCenter = (int)columnMax;
                int meteorizingXCoordinate = 0;
                int meteorizingYCoordinate = columnCenter;

                int count = 0;
                // Fires exactly 24 meteors, one per step, each moving right by "MeteorDistance"
                // from the previous one starting at X = 0.
                for (int i = 0; i < 24; i++)
                {
                    if (count == 31)
                    {
                        meteorizingYCoordinate = columnCenter - columnCenter / 2;
                    }
                    // From the eighth meteor on, the volley shifts from the middle row to the row
                    // half a column-center above it, e.g. center 300 moves Y to 450.
                    if (count == 7)
                    {
                        meteorizingYCoordinate = columnCenter + columnCenter / 2;
                    }

                    if (count == 37)
                    {
                        meteorizingYCoordinate = columnCenter;
                    }

                    // The gap before the next meteor grows from 0.2s to 0.4s while X runs from 50
                    // to 135, and is a flat 0.2s elsewhere. For example, X = 92 gives 0.2 + 0.2 *
                    // 42 / 85 ≈ 0.299s.
                    float time = 0f;
                    if (50 <= meteorizingXCoordinate && meteorizingXCoordinate <= 135)
                    {
                        time = 0.2f + Mathf.Lerp(0f, 0.2f, (meteorizingXCoordinate - 50f) * (1f / (135f - 50f)));
                    }
                    else
                    {
                        time = 0.2f;
                    }

                    // Copies taken per step so each queued callback keeps the coordinates of its
                    // own meteor instead of the values the loop moves on to.
                    int positionX = meteorizingXCoordinate;
                    int positionY = meteorizingYCoordinate;
                    seq.AppendCallbackFix(() => { makeMeteorStrikeOnSection(positionX, positionY); });
                    seq.AppendIntervalFix(time);
                    count++;
                    // Keeps the counter in 0..59; the row checks compare against this wrapped
                    // value.
                    count%=60;
                    meteorizingXCoordinate += (int)timing["MeteorDistance"]; //隕石の間隔
                }
            });

            DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () => 
            {
                // The trigger power value is JSON holding the list of target priorities to hit.
                DriftStarStrikeMeteorStrikeInfo meteorStrikeInfo = JsonConvert.DeserializeObject<DriftStarStrikeMeteorStrikeInfo>(msg.Trigger.TriggerPower.Value);
                List<int> driftStarStrikeTargets = meteorStrikeInfo.TargetRange;
                Dictionary<int, List<Slot>> dicDriftStarStrikeAttackslots = new Dictionary<int, List<Slot>>();

                // Player One strikes towards the side keyed by Slot10, the other player towards
                // Slot1; the slots for each priority are looked up from that side.
                EnemySlotEnum enemySlotEnum = msg.From.CharacterBelongPlayerEnum == PlayerEnum.One ? EnemySlotEnum.Slot10 : EnemySlotEnum.Slot1;
                driftStarStrikeTargets.ForEach(target =>
                {
                    List<Slot> driftStarStrikeAttackslots = getAttackSlotsFromPriority(target, enemySlotEnum);
                    dicDriftStarStrikeAttackslots[target] = driftStarStrikeAttackslots;
                });

                playMeteorHitEffect(dicDriftStarStrikeAttackslots);
            });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls playCharacterEffect, step functions of another presentation model whose bodies this code does not hold.
        [Handler]
        private void OnHandle(StormSummoningTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            string prefab = "Prefabs/FX/Fx_Duel_StormSummoning_StartWind";
            string sparkEffectPath = "Prefabs/FX/Fx_Duel_StormSummoning_StartFront";

            EffectTool.PlayOnce(prefab, Root, true, null, null, false);

            BattlefieldModule battlefield = GameSystem.FindModule<BattlefieldModule>();
            // Walks board slot indexes 0 to 11 and shakes only the slots that hold a character.
            // The shake uses randomness 90, no snapping and no fade-out.
            for (int i = 0; i < 12; i++)
            {
                Slot slot = battlefield.GetSlotBySlotIndex(i);
                if (slot.Character == null)
                {
                    continue;
                }

                slot.Character.FigureImageTransform.DOShakePosition(msg.Trigger.Duration, timing["ShakeStrength"], (int)timing["ShakeVibrator"], 90f, false, false);
            }

            // Kept in Holder alongside the other tweens of this module.
            Holder.Add(DOVirtualEx.DelayedCallFix(timing["SparkStartTime"], () =>
            {
                playCharacterEffect(sparkEffectPath,()=>msg.From.Character.CharacterCenterTransform, 0);
            }));
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls playFeedbackEffect/playCharacterShakeEffect, step functions of another presentation model whose bodies this code does not hold.
        [Handler]
        private void OnHandle(SonicScreamMessage msg)
        {
            GameObject prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;

            BattlefieldModule battlefield = GameSystem.FindModule<BattlefieldModule>();

            bool isReverse = false;
            // Works out whether the board is laid out with Slot3 above Slot12; the comparison of
            // the firing slot against Slot3 flips with that layout so the scream always faces the
            // other side.
            bool isReverseBecausePosY = battlefield.GetSlot(SlotEnum.Slot3).transform.localPosition.y >
                                        battlefield.GetSlot(SlotEnum.Slot12).transform.localPosition.y;
            if (isReverseBecausePosY)
            {
                isReverse = msg.From.SlotEnum >= SlotEnum.Slot3;
            }
            else
            {
                isReverse = msg.From.SlotEnum < SlotEnum.Slot3;
            }

            // 0 degrees when reversed, otherwise the effect is turned half a turn.
            float rotation = isReverse ? 0f : 180f;
            
            Sequence seq = DOTween.Sequence();

            seq.AppendIntervalFix(timing["ScreamStart"]);

            seq.AppendCallbackFix(() => { playFeedbackEffect(prefab, rotation); });
            // InsertCallback places the shake at an absolute time from the sequence start,
            // independent of the "ScreamStart" interval appended before it.
            seq.InsertCallback(timing["CharacterShake"], () => { playCharacterShakeEffect(); });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls visionEffect/iconEffectFly, step functions of another presentation model whose bodies this code does not hold.
        [Handler]
        private void OnHandle(MedusaTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => 
            {
                visionEffect();
            });

            DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () =>
            {
                iconEffectFly(msg.Trigger.TriggerPrefab, false, msg.Targets);
            });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TriggerPrefabs/FlyEffectCoro/TargetSelection/targetSelectionFinish, step functions of another presentation model whose bodies this code does not hold.
        [Handler]
        private void OnHandle(KingpinTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            TriggerPrefabs prefabs = msg.Trigger.TriggerPrefab;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => {
                FlyEffectCoro(prefabs["To_Slot10"]);
            });

            DOVirtualEx.DelayedCallFix(timing["TargetStartTime"], () => {
                TargetSelection(prefabs["Trigger_Effect"], msg.Targets);
            });


            // Target selection is closed at the trigger's full duration, after the fly and
            // selection effects have started.
            DOVirtualEx.DelayedCallFix(msg.Trigger.Duration, () => {
                targetSelectionFinish(msg.Targets);
            });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TriggerPrefabs/BattlefieldBoardModule/playLifeView/playGemEffect/playHpBarEffect, step functions of another presentation model whose bodies this code does not hold.
        [Handler]
        private void OnHandle(GwenPoolTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            TriggerPrefabs prefabs = msg.Trigger.TriggerPrefab;
            Transform fromTransform = msg.From.Character.CharacterCenterTransform;
            BattlefieldBoardModule hud = msg.BattlefieldBoard;
            // The icon prefab depends on whether the triggering side is the local player.
            GameObject iconEffect = msg.IsMyPlayer ? prefabs["UiMy"].Prefab : prefabs["UiOpponent"].Prefab;


            DOVirtualEx.DelayedCallFix(timing["ResourceEffectStartTime"], () => 
            {
                playLifeView();
            });

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => 
            {
                playGemEffect();
            });

            DOVirtualEx.DelayedCallFix(timing["ShootStartTime"], () => 
            {
                playHpBarEffect();
            });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls sliderShakeEffect/freezeEffect/frontBoomEffect, step functions of another presentation model whose bodies this code does not hold.
        [Handler]
        private void OnHandle(YmirTriggerMessage msg)
        {
            string prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => { sliderShakeEffect(prefab); });

            DOVirtualEx.DelayedCallFix(timing["FreezeTime"], () => { freezeEffect(); });

            DOVirtualEx.DelayedCallFix(timing["FrontBoomStartTime"], () => { frontBoomEffect(); });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls playEnterEffect/playHitEffect, step functions of another presentation model whose bodies this code does not hold.
        [Handler]
        private void OnHandle(HellstormTriggerMessage msg)
        {
            string prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => { playEnterEffect(prefab); });

            DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () => { playHitEffect(prefab); });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls playBeamEffect/playCurtainHitEffect/playWholeShakingEffect, step functions of another presentation model whose bodies this code does not hold.
        [Handler]
        private void OnHandle(DoctorVoodooJerichoDrummTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => { playBeamEffect(msg.Trigger.TriggerPrefab); });

            DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () => { playCurtainHitEffect(msg.Trigger.TriggerPrefab); });

            DOVirtualEx.DelayedCallFix(timing["ShakeStartTime"], () => { playWholeShakingEffect(); });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls playBombHitEffect/playPkIconEffect, step functions of another presentation model whose bodies this code does not hold.
        [Handler]
        private void OnHandle(GreenGoblinNormanOsbornTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            var from = msg.From;
            // The first target is the centre of the blast and is taken out of the list, so the
            // bomb hit on arrival only covers the remaining targets. The list must hold at least
            // one slot or this indexing throws.
            Slot centerTarget = msg.Targets[0];
            msg.Targets.Remove(centerTarget);

            Action onArriveBomb = () => { playBombHitEffect(msg.Targets); };

            // The bomb callback is handed to the icon flight and runs when the icon reaches the
            // centre target.
            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => { playPkIconEffect(from, centerTarget, onArriveBomb); });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls spaceCutEffect/playCutEffect, step functions of another presentation model whose bodies this code does not hold.
        [Handler]
        private void OnHandle(BlackBoltTriggerMessage msg)
        {
            string prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => { spaceCutEffect(prefab); });

            DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () => { playCutEffect(); });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls SlotCharacter/playUmarEffect/playHitIconEffect/playHitEffect, step functions of another presentation model whose bodies this code does not hold.
        [Handler]
        private void OnHandle(UmarTriggerMessage msg)
        {
            SlotCharacter fromCharacter = msg.From.Character;
            GameObject prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => { playUmarEffect(fromCharacter, prefab, timing); });

            // Reorders msg.Targets in place before the delayed hit callbacks run, so every later
            // reader of the list sees the shuffled order.
            msg.Targets.Shuffle();
            DOVirtualEx.DelayedCallFix(timing["HitEffectStartTime"], () => { playHitIconEffect(fromCharacter, prefab, timing); });

            DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () => { playHitEffect(); });
        }
#endif
        #endregion
    }
}
