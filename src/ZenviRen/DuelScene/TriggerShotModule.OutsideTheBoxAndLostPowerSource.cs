using System;
using System.Collections;
using System.Collections.Generic;
using ZenviRen.CommonTools;
using ZenviRen.Cutscene;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;
using Object = UnityEngine.Object;
namespace ZenviRen.DuelScene {
    partial class TriggerShotModule : TriggerShotModuleBase {

        #region OutsideTheBox
        
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: sets dialogs by id through SpeechBubble.SetDialog, a dialog-table model this code does not hold.
        [Handler]
        void OnHandle(OutsideTheBoxTriggerMessage msg) {
            var timing = msg.Trigger.TriggerTiming;
            var speechStartTime = timing["SpeechStartTime"];
            var speechDuration = timing["SpeechDuration"];
            var prefab = BundleResources.Load<SpeechBubble>("Prefabs/CutScene/SpeechBubble");

            // 스피치 버블 Instantiate
            var speechBubble = Object.Instantiate(prefab);
            // The bubble stays hidden until SpeechStartTime, even though its dialog is set on a
            // separate timeline.
            speechBubble.SetActive(false);

            string cutInPath = "Prefabs/CutScene/AllOutAttack/Fx_AllOutLeftCutIn";
            if (msg.IsOpponent) {
                cutInPath += "_Red";
            }
            var helper = DirectorTool.PlayOnce(cutInPath, FrontLayerCanvas.transform, null, null, false);
            InitializeCutIn(helper.gameObject, "GwenpoolGwenPoole");

            var sequence1 = DOTween.Sequence();
            // The first line of dialog is set at 90% of the cut-in length. The second is set when
            // the trigger's Duration ends. If Duration is shorter than 90% of the cut-in, the
            // second interval becomes negative.
            var maxSpeechDuration = helper.Duration * 0.9f;
            sequence1.AppendIntervalFix(maxSpeechDuration);
            sequence1.AppendCallbackFix(() => {
                speechBubble.SetDialog(1002);
            });
            sequence1.AppendIntervalFix(msg.Trigger.Duration - maxSpeechDuration);
            sequence1.AppendCallbackFix(() => {
                speechBubble.SetDialog(1003);
            });

            // 스피치 버블 타이밍
            var sequence2 = DOTween.Sequence();
            sequence2.AppendIntervalFix(speechStartTime);
            sequence2.AppendCallbackFix(() => {
                speechBubble.SetActive(true);
                // The bubble is placed each time it is shown, after it becomes active.
                speechBubble.SetLocalPosition(new Vector3(440f, 290f, -600));
            });
            sequence2.AppendIntervalFix(speechDuration);
            sequence2.AppendCallbackFix(() => {
                speechBubble.SetActive(false);
            });
        }
#endif
        #endregion

        #region CardParenting
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: rotates msg.CardObject by CommonConstant through DOPKLocalRotate, another game's presentation model this code does not hold.
        [Handler]
        void OnHandle(OutsideTheBoxTriggerCardMessage msg) {
            var timing = msg.Trigger.TriggerTiming;
            var easing = msg.Trigger.TriggerEasing;
            var prefab = msg.Trigger.TriggerPrefab["Start"];
            var cardObj = msg.CardObject;
            var effect = EffectTool.PlayOnce(prefab.Prefab, cardObj.transform, true, null, null, false);
            
            ProcessColorVariation(effect, prefab);
            
            DOVirtualEx.DelayedCallFix(timing["RotateDownStartTime"], () => {
                // The card turns to its end rotation at RotateDownStartTime, using the trigger's
                // easing.
                cardObj.transform.DOPKLocalRotate(CommonConstant.OutsideTheBoxCardRotationEnd, CommonConstant.OutsideTheBox, easing);
            });
        }
#endif
        #endregion 

        #region UltronStyleDistributedProcessing
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: tints by PlayerRelative/Slot.IsMine through ParticleSpriteRenderer, another game's presentation model this code does not hold.
        [Handler]
        void OnHandle(UltronStyleDistributedProcessingTriggerMessage msg) {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            
            // The targets are shuffled in place, so the order of explosions changes on each play.
            // The caller's list is also left reordered.
            ListEx.Shuffle(msg.Targets);
            
            DOVirtualEx.DelayedCallFix(timing["BeamStartTime"], () => {
                // The explosion timer is nested inside the beam timer, so its delays add up.
                // Explosions start at BeamStartTime plus ExplosionStartTime, not at
                // ExplosionStartTime alone.
                DOVirtualEx.DelayedCallFix(timing["ExplosionStartTime"], () => {
                    for (var i = 0; i < msg.Targets.Count; i++){
                        var slot = msg.Targets[i];
                        // Explosion i fires at twice ExplosionStartTime plus a tenth of it per
                        // index, counted from the outer callback. With ExplosionStartTime 0.5 and
                        // three targets, the blasts land 1.0, 1.05 and 1.1 seconds after that
                        // callback. A zero start time makes every blast go off at once.
                        var delay = timing["ExplosionStartTime"] + ((timing["ExplosionStartTime"]/10) * i);
                        
                        DOVirtualEx.DelayedCallFix(delay, () => {
                            var explosion =
                                EffectPrefabPool.Spawn(prefab["Explosion"].Prefab, slot.transform, null);
                            
                            // Each explosion is tinted by team. It counts as the player's when the
                            // ability comes from the target player and hits one of their own
                            // slots, or comes from the opponent and hits a slot that is not the
                            // player's own.
                            var player = false;
                            if (msg.From == PlayerRelative.TargetPlayer && slot.IsMine)
                                player = true;
                            else if (msg.From == PlayerRelative.TargetOpponent && !slot.IsMine)
                                player = true;

                            explosion.GetComponent<ParticleSpriteRenderer>().ChageColorbyTeam(player);
                        });
                    }
                    // This beam timer is nested twice and waits BeamStartTime again. The beam
                    // spawns at two times BeamStartTime plus ExplosionStartTime after the message.
                    DOVirtualEx.DelayedCallFix(timing["BeamStartTime"], () => {
                        EffectPrefabPool.Spawn(prefab["Beam"].Prefab, null, null);
                    });
                });
            });
        }
#endif
        #endregion

        #region ThunderGodsDescentTrigger
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: paints Device.SlotBg, moves editor-spawned objects by CommonConstant, waits through ConditionPresentation.DoWait/EffectPrefabPool.Recycle, another game's presentation model this code does not hold.
        [Handler]
        void OnHandle(ThunderGodsDescentTriggerMessage msg) {
              var timing = msg.Trigger.TriggerTiming;
              var prefab = msg.Trigger.TriggerPrefab;
              var material = BundleResources.Load<Material>("Materials/Ch_slot");

              DOVirtualEx.DelayedCallFix(timing["StormStartTime"], () => {
                  foreach (var i in msg.Targets) {
                      EffectPrefabPool.Spawn(prefab["Storm"].Prefab, i.transform);
                  }
              });
              
              DOVirtualEx.DelayedCallFix(timing["ThunderStartTime"], () => {
                  foreach (var i in msg.Targets) {
                      EffectPrefabPool.Spawn(prefab["Thunder"].Prefab, i.transform);
                  }
              });
              
              DOVirtualEx.DelayedCallFix(timing["DisappearStartTime"], () => {
                  foreach (var slot in msg.Targets) {
                      var slotBg = slot.GetComponent<Device>().SlotBg;
                      // The slot background is repainted with the shared slot material when the
                      // slot disappears.
                      slotBg.Paint(material);
                  }
              });

              DOVirtualEx.DelayedCallFix(timing["ParticleStartTime"], () => {
                  foreach (var slot in msg.Targets) {
                      // The same editor-spawned lightning objects are re-parented for every
                      // target. When there is more than one target, they all end up on the last
                      // slot.
                      foreach (var lightning in prefab["Lightning"].GameObjectsSpawnedInEditor) {
                          lightning.transform.SetParent(slot.transform, false);
                          lightning.transform.SetLocalPosition(0,CommonConstant.ThunderGodsDescentParticlePos.y,CommonConstant.ThunderGodsDescentParticlePos.z);
                          lightning.transform.SetLocalScale(CommonConstant.ThunderGodsDescentParticleScale);
                          lightning.SetActive(true);
                      }
                  }
              });

              Action wait = () => {
                  
                  foreach (var slot in msg.Targets){
                      var effect = EffectPrefabPool.Spawn(prefab["EffectEndPart"].Prefab, slot.transform, null);
                      EffectPrefabPool.Recycle(effect,1f);
                  }
              };
              // The end-part effect waits until the condition presentation for this condition id
              // finishes, instead of using a fixed time. Each end-part effect is recycled after
              // one second.
              Chore.Execute<Action>(ThunderGodsDescentWaitRecruitThor,wait);
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: helper of the ThunderGodsDescent handler above (ConditionPresentation.DoWait, Condition.Type).
        IEnumerator ThunderGodsDescentWaitRecruitThor(Action onRecruit) {
            yield return ConditionPresentation.DoWait(EvtaRel.Duel.Condition.Type.AethericBarrier.Id,onRecruit);
        }
#endif
        #endregion

        #region MentalSubjugationChangeAttackHP
        [Handler]
        void OnHandle(MentalSubjugationChangeAttackHpTriggerMsg msg) {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            
            DOVirtualEx.DelayedCallFix(timing["SlotEffectStartTime"], () => {
                foreach (var i in msg.Targets) {
                    EffectPrefabPool.Spawn(prefab["SlotEffect"].Prefab, i.transform);
                }
            });

            DOVirtualEx.DelayedCallFix(timing["SmokeStartTime"], () => {
                foreach (var i in msg.Targets) {
                    EffectPrefabPool.Spawn(prefab["Smoke"].Prefab, i.transform);
                }
            });
        }
        #endregion

        #region MentalSubjugationDamageTrigger
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: plays through TriggerUtility.PlayAnimation and msg.Duration, another game's presentation model this code does not hold.
        [Handler]
        void OnHandle(MentalSubjugationDamageTriggerMsg msg) {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            
            // Both start times are shifted earlier by FormerDuration, which lines them up with the
            // end of the previous shot. A FormerDuration larger than the configured time gives a
            // negative delay.
            DOVirtualEx.DelayedCallFix(timing["DamageEffectStartTime"] - msg.FormerDuration, () => {
                // The damaged animation runs for this message's Duration. Every attack variant
                // runs for FormerDuration.
                Dictionary<string, float> durationMap = new Dictionary<string, float> {
                    { "DamagedEffect", msg.Duration },
                    { "HeadAttackEffect", msg.FormerDuration },
                    { "BodyAttackEffect", msg.FormerDuration },
                    { "AttackEffect", msg.FormerDuration },
                    { "SkillAttackEffect", msg.FormerDuration },
                    { "PierceAttackEffect", msg.FormerDuration },
                    { "BulletAttackEffect", msg.FormerDuration },
                };
                TriggerUtility.PlayAnimation(msg.Targets, prefab, durationMap);
            });

            DOVirtualEx.DelayedCallFix(timing["HitStartTime"] - msg.FormerDuration, () => {
                foreach (var i in msg.Targets) {
                    EffectPrefabPool.Spawn(prefab["HitEffect"].Prefab, i.transform);
                }
            });
        }
#endif
        #endregion

        #region RewindTime
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: paints Device.SlotBg, another game's presentation model this code does not hold.
        [Handler]
        void OnHandle(RewindTimeTriggerMessage msg) {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            var material = BundleResources.Load<Material>("Materials/Ch_slot");
            
            DOVirtualEx.DelayedCallFix(timing["MagicCircleStartTime"], () => {
                foreach (var device in msg.Targets) {
                    EffectPrefabPool.Spawn(prefab["MagicCircle"].Prefab,device.transform,false);
                }
            });
            
            DOVirtualEx.DelayedCallFix(timing["DisappearStartTime"], () => {
                foreach (var slot in msg.Targets) {
                    var slotBg = slot.GetComponent<Device>().SlotBg;
                    slotBg.Paint(material);
                }
            });
        }
#endif
        #endregion

        #region BackInCryostasis
        /// <summary>
        /// This field is shared by every play of this ability. Two overlapping plays would
        /// overwrite each other's saved position.
        /// </summary>
        Vector3 backInCryostasisEndPos;
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: moves Device/SlotBg pieces by CommonConstant through DoWhere/FrontLayerRoot/ColorVariation/ShortcutCommand, another game's presentation model this code does not hold.
        [Handler]
        void OnHandle(BackInCryostasisTriggerMessage msg) {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            var easing = msg.Trigger.TriggerEasing;

            DOVirtualEx.DelayedCallFix(timing["SlotStartTime"], () => {
                // Only the first target is used, and the list must not be empty.
                var slot = msg.Targets[0];
                Device slotDevice = slot.GetComponent<Device>();
                // The slot's resting local position is stored here, before the DisappearStartTime
                // step moves it down. The return move later in this handler depends on it. If
                // DisappearStartTime came before SlotStartTime, the stored position would already
                // be the lowered one.
                backInCryostasisEndPos = slotDevice.transform.localPosition;
                
                var effect = EffectPrefabPool.Spawn(prefab["SlotEffect"].Prefab, slot.transform,false);
                var material = BundleResources.Load<Material>("Materials/Ch_slot");
                slotDevice.SlotBg.Paint(material);
            });
            
            DOVirtualEx.DelayedCallFix(timing["DisappearStartTime"], () => {
                var slot = msg.Targets[0];
                var slotBg = slot.GetComponent<Device>().SlotBg;
                // The move is relative, so the slot drops by BackInCryostasisYmove from wherever
                // it currently is.
                slot.transform.DOLocalMoveY(CommonConstant.BackInCryostasisYmove,CommonConstant.BackInCryostasisSlotTime).SetRelative(true).SetEase(Ease.InOutSine);
                slotBg.gameObject.SetActive(false);
            });
            
            DOVirtualEx.DelayedCallFix(timing["ParticleStartTime"], () => {
                var slot = msg.Targets[0];
                EffectPrefabPool.Spawn(prefab["Particle"].Prefab, slot.transform, false);
            });
            
            DOVirtualEx.DelayedCallFix(timing["PieceStartTime"], () => {
                var slot = msg.Targets[0];
                TweenEx.AwaitCallback(() => {
                    var pieceBg =
                        Object.Instantiate(prefab["PieceBg"].Prefab, FrontLayerRoot.transform, false);
                    pieceBg.transform.position = slot.transform.position;
                    pieceBg.transform.rotation
                        = Quaternion.Euler(CommonConstant.BackInCryostasisPieceRotation);

                    for (var i = 0; i < CommonConstant.BackInCryostasisPieceDublicateCount; i++) {
                        // Each copy starts a tenth of a second after the one before it. With a
                        // count of 5, the last copy starts at 0.4 seconds.
                        var delay = 0.1f * i;
                        var prefabClone = Object.Instantiate(prefab["Piece"].Prefab, FrontLayerRoot.transform, false);
                        prefabClone.transform.position = slot.transform.position;
                        prefabClone.transform.rotation = Quaternion.Euler(CommonConstant.BackInCryostasisPieceRotation);
                        // Every copy destroys the same shared background object when it completes
                        // or is killed. The first copy to finish takes it away while the rest are
                        // still moving.
                        prefabClone.transform.DoWhere(
                                t => t != null)
                            .SetDelay(delay)
                            .DoPosition(Vector3Ex.Lerp(CommonConstant.BackInCryostasisPieceMinPos,
                                CommonConstant.BackInCryostasisPieceMaxPos, rdm: false), CommonConstant.BackInCryostasis,
                                easing)
                            .OnComplete(() => Object.Destroy(pieceBg))
                            .OnKill(() => Object.Destroy(pieceBg));
                    }
                });
            });
            
            DOVirtualEx.DelayedCallFix(timing["LensEffectStartTime"], () => {
                // Both delays are nested, so the lens effect and slot return begin at
                // LensEffectStartTime plus RemoveTimeStartTime.
                DOVirtualEx.DelayedCallFix(timing["RemoveTimeStartTime"], () => {
                    var slot = msg.Targets[0];
                    TweenEx.AwaitCallback(() => {
                        var effect = EffectPrefabPool.Spawn(prefab["LensEffect"].Prefab,Camera.main.transform,false);
                        var effectLocalPos = Vector3.zero;
                        effectLocalPos = CommonConstant.BackInCryostasisLensEffectPos;
                        effect.transform.localPosition = effectLocalPos;

                        var removeEffect = EffectTool.PlayOnce(prefab["Circle"].Prefab, effect.transform, false, circle =>
                        {
                            ColorVariation cv = prefab["Circle"].Prefab.GetComponent<ColorVariation>();
                            ShortcutCommand.ProcessColorVariation(circle, cv);
                        });
                        
                        EffectPrefabPool.Spawn(prefab["ObjectBgEffect"].Prefab, slot.transform, false);
                        
                        slot.transform.DoWhere(
                                t => t != null)
                            .DoLocalMove(backInCryostasisEndPos, CommonConstant.BackInCryostasisSlotTime, easing)
                            .OnStart(() => {
                                Device slotDevice = slot.GetComponent<Device>();
                                // The background was hidden when the slot dropped. It is shown and
                                // repainted when the return move starts.
                                slotDevice.SlotBg.gameObject.SetActive(true);
                                var material = BundleResources.Load<Material>("Materials/Ch_slot");
                                slotDevice.SlotBg.Paint(material);
                            });
                    });
                });
            });
        }
#endif
        #endregion

        #region StunningVisualEffects
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: places effects through FindOrCreateEffectRoot and CommonConstant, another game's presentation model this code does not hold.
        [Handler]
        void OnHandle(StunningVisualEffectsTriggerMessage msg) {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            
            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => {
                foreach (var i in msg.Targets)
                {
                    var effectRoot = FindOrCreateEffectRoot(i);

                    var effect = EffectPrefabPool.Spawn(
                        prefab["Effect"].Prefab,
                        effectRoot.transform, false, null);

                    effect.transform.localPosition = CommonConstant.StunningVisualEffectsLocalPos;
                }
            });
        }
#endif
        #endregion    

        #region StunningVisualEffectsSlotBomb
        [Handler]
        void OnHandle(StunningVisualEffectsSlotBombMessage msg) {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            // Only the first target is used, and the list must not be empty.
            var target = msg.Targets[0];              
            var clone = EffectPrefabPool.Spawn(prefab["Bomb"].Prefab, target.transform);
            // The bomb is spawned right away but kept hidden. Its particles are frozen at
            // SlotStartTime, shown at LensFlareStartTime and resumed at BombStartTime, so it stays
            // hidden unless ShowBomb is true.
            clone.SetActive(false);
            
            if (msg.ShowBomb) {
                DOVirtualEx.DelayedCallFix(timing["SlotStartTime"], () => {
                    ParticleSystem[] particles = clone.GetComponentsInChildren<ParticleSystem>();
                    foreach (var particle in particles)
                    {
                        var main = particle.main;
                        main.simulationSpeed = 0.0f;
                    }
                });
                
                DOVirtualEx.DelayedCallFix(timing["LensFlareStartTime"], () => {
                    clone.SetActive(true);
                });
                
                DOVirtualEx.DelayedCallFix(timing["BombStartTime"], () => {
                    ParticleSystem[] particles = clone.GetComponentsInChildren<ParticleSystem>();
                    foreach (var particle in particles)
                    {
                        var main = particle.main;
                        main.simulationSpeed = 1.0f;
                    }
                });
            }
            
            var conditionTriggerExecution = (ConditionTriggerExecution)msg.ConditionTriggerExecution;
            // When the slot condition is removed, the particles are stepped forward to their
            // current time and then recycled. A bomb that was never shown runs at double speed.
            ConditionPresentation.SetOnRemoveSlotCondition(conditionTriggerExecution.ConditionId,target.SlotEnum, () => {
                ParticleSystem[] particles = clone.GetComponentsInChildren<ParticleSystem>();
                foreach (var particle in particles)
                {
                    var main = particle.main;
                    main.simulationSpeed = msg.ShowBomb ? 1.0f : 2.0f;
                    // Simulate is called with the particle's own current time and a restart flag.
                    // This fast-forwards the system to that point before the recycle.
                    particle.Simulate(particle.time, true, true);
                }

                EffectPrefabPool.Despawn(clone);
            });
        }
        #endregion

        #region LostPowerSource Start
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: places effects through FindOrCreateEffectRoot and CommonConstant, another game's presentation model this code does not hold.
        [Handler]
        void OnHandle(LostPowerSourceTriggerMessage_Start msg) {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            
            DOVirtualEx.DelayedCallFix(timing["SlotStartTime"], () =>
            {
                foreach (var i in msg.Targets)
                {
                    var effectRoot = FindOrCreateEffectRoot(i);

                    var effect = EffectPrefabPool.Spawn(
                        prefab["Effect"].Prefab,
                        effectRoot.transform, false, null);

                    effect.transform.localPosition = CommonConstant.LostPowerSourceLocalPos;
                }
            });
        }
#endif

        IEnumerator RemoveSlotChore(Action removeSlotEffects) {
            // Waiting one frame lets this frame's slot changes settle before the effects are
            // removed.
            yield return null;
            removeSlotEffects();
        }
        #endregion

        #region LostPowerSource_RemoveTrigger
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: places effects through FindOrCreateEffectRoot/AlarmTool/FrontLayerOverlayUnder and CommonConstant, another game's presentation model this code does not hold.
        [Handler]
        void OnHandle(LostPowerSourceTriggerMessage_RemoveTrigger msg) {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DOVirtualEx.DelayedCallFix(timing["EnemyBuffStartTime"], () => {
                foreach (var i in msg.Targets)
                {
                    var effectRoot = FindOrCreateEffectRoot(i);
                    
                    var effect = EffectPrefabPool.Spawn(
                        prefab["EnemyBuff"].Prefab,
                        effectRoot.transform, false, null);

                    effect.transform.localPosition = CommonConstant.LostPowerSourceLocalPos;
                    EffectPrefabPool.Recycle(effect, CommonConstant.LostPowerSourceEnemyBuffRecycle);
                }
            });

            DOVirtualEx.DelayedCallFix(timing["EnemyScanStartTime"], () => {
                foreach (var i in msg.Targets)
                {
                    AlarmTool.Action(FrontLayerOverlayUnder.transform, prefab["EnemyScan"].Prefab, i.SlotEnum,
                        effect =>
                        {
                            // Each scan marker shrinks towards LostPowerSourceEnemyScanSmaller
                            // after it is created.
                            effect.transform.DOScale(CommonConstant.LostPowerSourceEnemyScanSmaller,
                                CommonConstant.LostPowerSourceEnemyScanSmallerTime).SetEase(Ease.OutQuart);
                        });
                }
            });
        }
#endif
        #endregion

        #region LostPowerSource_Buff
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: plays through EffectPresentation/FrontLayerMain/SlotMono and CommonConstant, another game's presentation model this code does not hold.
        [Handler]
        void OnHandle(LostPowerSourceTriggerMessage_Buff msg) {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            // These times are offset by FormerShotDuration so they are measured from the end of
            // the earlier shot.
            DOVirtualEx.DelayedCallFix(timing["MyBuffStartTime"] - msg.FormerShotDuration, () => {
                ColorVariation cv = prefab["MyBuff"].Prefab.GetComponent<ColorVariation>();
                EffectPresentation.Play(msg.From.Slot.transform,
                    Constants.PrefabFilterType.Effect.Key, CommonConstant.LostPowerSourceMyBuffScale,
                    prefab["MyBuff"].Prefab, null, cv, null, null);
                
            });
            DOVirtualEx.DelayedCallFix(timing["MyBuff2StartTime"] - msg.FormerShotDuration, () => {
                FrontLayerMain.CreateSense();
            });
            DOVirtualEx.DelayedCallFix(timing["MyScanStartTime"] - msg.FormerShotDuration, () => {
                EffectTool.PlayOnce(prefab["MyScan"].Prefab, FrontLayerOverlayUnder.transform, (effect) => {
                    var slot = msg.From.Slot;
                    effect.transform.localPosition = CommonConstant.LostPowerSourceMyScanPosition;
                    var slotMono = slot.GetComponent<SlotMono>();
                    // The scale is applied to the source slot, not to the scan effect.
                    slotMono.transform.DOPKScale(CommonConstant.LostPowerSourceMyScanSmaller, CommonConstant.LostPowerSourceMyScanSmallerTime).SetEase(Ease.OutQuart);
                });
            });
        }
#endif
        #endregion

        #region Quake
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: spawns under FrontLayerOverlayOver scaled by CommonConstant, another game's presentation model this code does not hold.
        [Handler]
        void OnHandle(QuakeTriggerMessage msg) {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => {
                EffectPrefabPool.Spawn(prefab["Effect"].Prefab, FrontLayerOverlayOver.transform, false,
                    effect =>
                    {
                        effect.transform.localScale = CommonConstant.QuakeTriggerEffectScale;
                    });
            });
            
            DOVirtualEx.DelayedCallFix(timing["DistortionStartTime"], () => {
                EffectPrefabPool.Spawn(prefab["Distortion"].Prefab, FrontLayerOverlayOver.transform, false);
            });
        }
#endif
        #endregion

        #region SpiderWoman
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: plays through AnimationInfo/Pivot/PKAnimation/TriggerUtility/TimeScalerTool and CommonConstant, another game's presentation model this code does not hold.
        [Handler]
        void OnHandle(SpiderWomanTriggerMessage msg) {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            // The pivot position is read when the message arrives. If the character moves before
            // EffectStartTime, the effect is still placed at this earlier position.
            var pivotPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
            
            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => {
                EffectPrefabPool.Spawn(prefab["Effect"].Prefab,
                    FrontLayerOverlayUnder.transform, false,
                    effect =>
                    {
                        effect.transform.position = pivotPos;
                    });
            });
            
            DOVirtualEx.DelayedCallFix(timing["ShootStartTime"], () => {
                var animationInfo = new AnimationInfo();
                var pivot = GetPivotAt(msg.From.Character, prefab["Pivot"]);
                animationInfo.Attacker = msg.From.Character;
                animationInfo.AttackerStartPivot = pivot;
                animationInfo.AttackerEndPivot = pivot;
                animationInfo.ImpactedCharacterStartPivot = new Pivot("ImpactedCharacterStartPivot", null);
                animationInfo.ImpactedCharacterEndPivot = new Pivot("ImpactedCharacterEndPivot", null);
                var animation = prefab["Shoot"].Prefab.GetComponent<PKAnimation>();
                TriggerUtility.PlayAnimation(animationInfo, animation);
                var filter = prefab["Shoot"].Prefab.GetComponentInChildren<FxPlayFilterTimeScale>();
                // This writes TimeScale onto the prefab asset's filter, not onto a spawned
                // instance. The change therefore carries over to every later use of that prefab.
                filter.TimeScale = CommonConstant.SpideyTriggerSpiderFilterTimeScale;
            });
            
            DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () => {
                // Only the first target gets a hit effect, so To must not be empty.
                EffectPrefabPool.Spawn(prefab["Hit"].Prefab, msg.To[0].transform, false);
            });
            
            // The slow-down is cancelled once the trigger's whole Duration has passed.
            DOVirtualEx.DelayedCallFix(msg.Trigger.Duration, () => {
                TimeScalerTool.SlowDownCancel();
            });
        }
#endif
        #endregion

        #region IronManBlackGold
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: spawns under FrontLayerRoot placed by CommonConstant with ColorVariation/ShortcutCommand, another game's presentation model this code does not hold.
        [Handler]
        void OnHandle(IronManBlackGoldTriggerMessage msg) {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            var chamberStartTime = timing["ChamberStartTime"];
            var lensFlareStartTime = timing["LensFlareStartTime"];
            var shieldStartTime = timing["ShieldStartTime"];

            DOVirtualEx.DelayedCallFix(chamberStartTime, () => {
                EffectPrefabPool.Spawn(prefab["Chamber"].Prefab, FrontLayerRoot.transform,
                    false,
                    effect =>
                    {
                        effect.transform.localPosition = CommonConstant.IronManBlackGoldChamberLocalPos;
                    });
            });
            
            DOVirtualEx.DelayedCallFix(lensFlareStartTime, () => {
                EffectPrefabPool.Spawn(prefab["LensFlare"].Prefab, FrontLayerRoot.transform,
                    false);
            });
            
            DOVirtualEx.DelayedCallFix(shieldStartTime, () => {
                EffectPrefabPool.Spawn(prefab["Shield"].Prefab, FrontLayerRoot.transform, false, 
                    effect =>
                    {
                        // Both shields use the same colour variation and differ only in their
                        // local position.
                        var colorVariation = prefab["Shield"].Prefab.GetComponent<ColorVariation>();
                        ShortcutCommand.ProcessColorVariation(effect, colorVariation);
                        effect.transform.localPosition = CommonConstant.IronManBlackGoldShieldLocalPos1;
                    });
                EffectPrefabPool.Spawn(prefab["Shield"].Prefab, FrontLayerRoot.transform, false, 
                    effect =>
                    {
                        var colorVariation = prefab["Shield"].Prefab.GetComponent<ColorVariation>();
                        ShortcutCommand.ProcessColorVariation(effect, colorVariation);
                        effect.transform.localPosition = CommonConstant.IronManBlackGoldShieldLocalPos2;
                    });
            });
        }
#endif
        #endregion
        
        #region OnTriggerHitMessage

        /// <summary>
        /// Fires on the first TriggerShotEndMessage only. A null action is allowed and just ends
        /// the wait.
        /// </summary>
        IEnumerator OnTriggerShotEndMessage(Action onAction)
        {
            while (true)
            {
                yield return Melvezo.WaitFor.Message<TriggerShotEndMessage>(null);
                if(onAction != null)
                {
                    onAction();
                }
                yield break;

            }
        }

        /// <summary>
        /// Waits through OnTriggerHit messages and ignores any whose CardID differs. The action
        /// runs at most once, on the first hit for this card, and then the routine ends.
        /// </summary>
        IEnumerator OnTriggerHitMessage(Action onAction, int cardID)
        {
            while (true)
            {
                var msg = Melvezo.WaitFor.Message<OnTriggerHit>(null);
                yield return msg;


                if (cardID == msg.Message.CardID)
                {
                    onAction();
                }
                else continue;

                yield break;

            }
        }
        #endregion

        #region SpiderMan_PunkBlockAttack

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: plays through EffectPresentation and Layer.Instance, another game's presentation model this code does not hold.
        [Handler]
        void OnHandle(SpiderManPunkBlockAttackTriggerMessage msg) {
            var prefab = msg.Trigger.TriggerPrefab;
            var character = msg.From.Character;

            // With no character there is no card id to wait on, so nothing is played.
            if (character == null)
            {
                return;
            }
                
            int cardID = character.Card.CardId;
            
            Action effect = () =>
            {
                var attackDemonsOutDirectionEffect = EffectPresentation.Play(
                    null, Constants.PrefabFilterType.Effect.Key, 
                    Vector3.one, prefab["AttackDemonsOutDirection"].Prefab, null, 
                    null, null);

                //선택효과의 가장 밑 레이어
                attackDemonsOutDirectionEffect.transform.SetParent(Layer.Instance.BottomLightRoot.transform, false);
                attackDemonsOutDirectionEffect.transform.localPosition = Vector3.zero;
            };
            
            // The effect waits for the trigger-hit signal for this card id instead of running at
            // once.
            Chore.Execute<Action, int>(OnTriggerHitMessage, effect, cardID);
        }
#endif

        #endregion
    }
}
