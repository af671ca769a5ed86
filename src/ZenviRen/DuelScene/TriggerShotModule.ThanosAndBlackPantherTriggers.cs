namespace ZenviRen.DuelScene
{
    using System;
    using System.Collections.Generic;
    using CommonTools;
    using Data;
    using static ZenviRen.Data.DB;
    using Melvezo;
    using DG.Tweening;
    using IxmeZa;
    using Presentation;
    using UnityEngine;

    internal partial class TriggerShotModule : TriggerShotModuleBase
    {
        /// <summary>
        /// Resolved once and cached in defaultData_, so later reads skip the repository lookup; the
        /// lookup uses an empty key, so Grade and HitDelay read from it are the same for every
        /// card.
        /// </summary>
        private CardPresentationData DefaultData => defaultData_ ?? (defaultData_ = DB.CardDataRepository.GetCardPresentationData(string.Empty));
        
        private ProjectileData DefaultProjectileData => DB.PresentationDataRepository.Data.ProjectileData;

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: plays PlaySound(HitSE), shakes through DuelSceneManager.UIManager and applies damage through Hit with ProjectileData/CardPresentationData.HitDelay and TriggerForceHpModGroup, a damage-group model this code does not hold.
        [Melvezo.Handler]
        private void OnHandle(HulkMaestroAttackAroundTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            Character character = msg.From.Character;
            
            // Without a source character there is nothing to anchor the floor effect to, so no
            // part of the ability plays, including the hit.
            if ( character == null )
            {
                return;
            }
            
            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {
                PlaySound(msg.Trigger.HitSE, false, true);
            });
            
            DOVirtualEx.DelayedCallFix(timing["ShakeStartTime"], () =>
             {
                 DuelSceneManager.UIManager.ShakeCamera();
             });
            
            DOVirtualEx.DelayedCallFix(timing["HitFloorStartTime"], () =>
             {
                 EffectTool.PlayOnce("Prefabs/FX/Eff_FlyingBone_Floor", character.transform, true);
             });
            
            DOVirtualEx.DelayedCallFix(timing["HulkAttackStartTime"], () =>
            {
                // Hammer, Hulk and Scatter play one after another; each starts only when the
                // previous prefab's completion callback runs.
                PlayTriggerPrefab(msg.Target, prefab["Hammer"], () =>
                {
                    PlayTriggerPrefab(msg.Target, prefab["Hulk"], () =>
                    {
                        PlayTriggerPrefab(msg.Target, prefab["Scatter"]);
                    });
                });
            });
            
            DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () =>
            {
                Hit(msg.Trigger.HitData, msg.Targets, false, DefaultProjectileData.HitDelay, msg.Trigger.TriggerForceHpModGroup);
            });
        }
#endif
        
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: builds TransformCharacterTriggerMessage from msg.Msg.P1/P2 with a constructor and Dispatch this code does not hold.
        [Melvezo.Handler]
        private void OnHandle(CallHulkbusterArmorTriggerMessage msg)
        {
            const string ArmorPrefabPath = "Prefabs/FX/Fx_Duel_Hulk_Armor";
            
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            
            DOVirtualEx.DelayedCallFix(timing["TransformStartTime"], () =>
            {
                PlayTriggerPrefab(msg.Target, prefab[ArmorPrefabPath], () =>
                {
                    // The transform is dispatched inside the armor prefab callback so the card
                    // only changes after that animation ends.
                    TransformCharacterTriggerMessage message = new TransformCharacterTriggerMessage( msg.Target, 3900, msg.Msg.P1, msg.Msg.P2, true, "BO" );
                    
                    Dispatch(message);
                    
                    EffectTool.PlayOnce(ArmorPrefabPath, msg.Target.Character.transform, false, trans =>
                    {
                        trans.transform.SetParent(null);
                        trans.transform.localScale = Vector3.one;
                    });
                });
            });
        }
#endif
        
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: fires through ProjectileDataInfo/PlaySound/PlayProjectile and applies damage through Hit with ProjectileData/CardPresentationData.HitDelay and TriggerForceHpModGroup, a damage-group model this code does not hold.
        [Melvezo.Handler]
        private void OnHandle(DeathShootProjectileTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            ProjectileData projData = msg.Trigger.ProjectileData;
            ProjectileDataInfo currentData = projData.CurrentProjectileData;
            // Positions are taken when the message is handled, not when the projectile fires, so
            // later movement of either character is ignored.
            Vector2 startPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
            Vector3 targetPos = msg.Target.Character.CharacterCenterTransform.position;
            
            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {
                PlaySound(currentData.HitSE, false, true);
            });
            
            DOVirtualEx.DelayedCallFix(timing["ShootStartTime"], () =>
            {
                PlayProjectile(prefab["Bolt"], startPos, targetPos, null, () =>
                {
                    //뒤에 타겟 없으면 추가 (용, 트리시클라)
                    if(msg.Next.Targets.Count == 0)
                        msg.Next.Targets.AddRange(msg.Targets);
                    
                    Hit(msg.Trigger.HitData, msg.Targets, true, DefaultProjectileData.HitDelay, msg.Trigger.TriggerForceHpModGroup);
                });
            });
        }
#endif
        
        [Melvezo.Handler]
        private void OnHandle(DeathRemoveCharacterTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            
            PlayTriggerPrefab(msg.Target, prefab["EnemyFront"]);
            
            DOVirtualEx.DelayedCallFix(timing["ParticleDelay"], () =>
            {
                EffectTool.PlayOnce("Prefabs/FX/Eff_RemoveCharacter_Particle", msg.Target.Character.transform, true);
            });
            
            // The despawn has its own delay, separate from the particle delay; if DisappearDelay
            // is shorter, the particles spawn on a character already despawned.
            DOVirtualEx.DelayedCallFix(timing["DisappearDelay"], () =>
            {
                msg.Target.Character.PlayDisappearance(false);
            });
        }
        
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: moves pivots through Duel3DManager/DuelManager camera offsets, Slot.UiPosition/UiCenterTransform and EffectTool.PlayMagic, a 3D-duel/camera model this code does not hold.
        [Melvezo.Handler]
        private void OnHandle(YourFriendlyNeighborTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            EasingEnum easing = msg.Trigger.TriggerEasing;
            Character character = msg.Target.Character;
            
            // The whole effect is anchored to the target's figure, so a missing character skips
            // it.
            if ( character == null )
            {
                return;
            }
            
            Func<GameObject, Vector3, float, Tween> createMovePivotTween = (target, uiPosition, duration) =>
                Duel3DManager.Instance.GetSlotPivotAt(DuelManager.GetPivotPosition(uiPosition))
                             .DOMove(target.transform.position
                                , easing.easingDuration(duration)
                                , true
                                , easing.toEaseFunc());
            
            Action<Transform, bool> setActiveChilds = (pTransform , isActive) =>
            {
                for (int i = 0; i < pTransform.childCount; i++)
                {
                    pTransform.GetChild(i).gameObject.SetActive(isActive);
                }
            };
            
            var catchFigureWeb = EffectTool.PlayLoop(prefab["Web"].Prefab, character.FigureTransform);
            
            Action<GameObject, Vector3> setMainCameraOffset = (pGameObject, pXYZ) =>
            {
                DuelManager.Instance.MainCameraController.SetMainCameraOffset(pGameObject, pXYZ);
            };
            
            // Lifts the camera offset six units above the web effect so the camera follows it
            // while the figure is pulled.
            setMainCameraOffset(catchFigureWeb, Vector3.up * 6f);
            
            DOVirtualEx.DelayedCallFix(timing["PullFigureStartTime"], () =>
            {
                createMovePivotTween(character.gameObject, msg.From.UiPosition, timing["EffectDuration"]);
            });
            
            DOVirtualEx.DelayedCallFix(timing["SpeedLineStartTime"], () =>
            {
                EffectTool.PlayMagic( "Prefabs/Duel/Eff_WebWave_SpeedLine", msg.From.UiCenterTransform, false);
            });
            
            DOVirtualEx.DelayedCallFix(timing["CatchFigureStartTime"], () =>
            {
                // Starts a second move tween for the rest of the effect: with EffectDuration 2.0
                // and CatchFigureStartTime 1.2 it runs 0.8 so both moves finish together.
                createMovePivotTween(character.gameObject, msg.From.UiPosition, timing["EffectDuration"] - timing["CatchFigureStartTime"]);
            });
            
            DOVirtualEx.DelayedCallFix(timing["CatchFigureWebHitStartTime"], () =>
            {
                // Destroy with no check would fail if the web object is already gone by the time
                // this delayed call runs.
                if (catchFigureWeb != null)
                    Destroy(catchFigureWeb);
                
                // Hides the figure's children rather than the figure itself, so the Character
                // object stays alive and in its slot.
                setActiveChilds(character.FigureTransform , false);
                
                // DefaultData is looked up by an empty key, so this test does not depend on the
                // attacking card.
                if (DefaultData.Grade == Enums.CardGrade.Leader)
                {
                    EffectTool.PlayOnce("Prefabs/FX/Eff_WebWave_LeaderAttack_Particle", msg.FromPivotTransform.GetChild(0), false);
                }
            });
        }
#endif
        
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: plays and shakes through DuelSceneManager.UIManager, a UI-manager model this code does not hold.
        [Melvezo.Handler]
        private void OnHandle(InfinityThanosTransformTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Character fromCharacter = msg.From.Character;
            
            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
          {
              EffectTool.PlayOnce(prefab["Light"].Prefab, DuelSceneManager.UIManager.MagicBackground);
          });
            
            DOVirtualEx.DelayedCallFix(timing["FirstShakeStartTime"], () =>
         {
              DuelSceneManager.UIManager.ShakeCamera();
          });

            DOVirtualEx.DelayedCallFix(timing["ShakeStartTime"], () =>
          {
              DuelSceneManager.UIManager.ShakeCamera();
          });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: fades Character.SpriteRenderer and sends through Character.DisappearMessenger/EffectTool.PlayMagic, a sprite-character model this code does not hold.
        [Melvezo.Handler]
        private void OnHandle(ThanosWithInfinityGauntletTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            Material material = BundleResources.Load<Material>("Materials/Ch_slot_Invert");
            // Shuffling first changes the order targets start their disappear tweens in; all of
            // them still start in the same frame.
            msg.Targets.Shuffle();
            
            DOVirtualEx.DelayedCallFix(timing["DisappearStartTime"], () =>
            {
                EffectTool.PlayMagic("Audio/Script/DUEL/Thanos/97205_thanos_02_skill_fail", null, false);
          
                foreach (Slot target in msg.Targets)
                {
                    Tween basicTween = target.Character.SpriteRenderer.material.DOFloat(0, "_LerpAlpha", 1f);
                    var invertTween = target.Character.SpriteRenderer.material.DOFloat(1, "_InvertToggle", 1f).SetEase(Ease.InOutBack);
                    
                    // Alpha fades out over one second before the invert runs for one more second;
                    // the material is swapped only after both finish, so the fade is seen on the
                    // original material.
                    Sequence mySequence = DOTween.Sequence();
                    mySequence.Append(basicTween);
                    mySequence.Append(invertTween);
                    mySequence.OnComplete(() => 
                    {
                        // The same loaded material is assigned to every target, so they all share
                        // one material afterwards.
                        target.Character.SpriteRenderer.material = material;
                        target.Character.DisappearMessenger.SendMessage("BLACK", 0);
                    });
                }
            });
        }
#endif
        
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: fires through PlayProjectile/EffectTool.PlayOnce(Vector3) and sets Leader.TrySetLeaderHalfHp, a projectile/leader-HP model this code does not hold.
        [Melvezo.Handler]
        private void OnHandle(NightmareSetLeaderHpHalfTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
           
            Vector3 startPos = GetPivotPositionAt(msg.From, prefab["Pivot"]);
            Vector3 endPos = msg.Target.FigureTransform.position;
            
            DOVirtualEx.DelayedCallFix(timing["LensFlareStartTime"], () =>
            {
                EffectTool.PlayOnce("Prefabs/Eff_Lens_Flare", endPos);
            });
            
            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {
                PlayProjectile(prefab["Black_Hole"], startPos, endPos, null, null);
            });
            
            DOVirtualEx.DelayedCallFix(timing["HitEffectStartTime"], () =>
            {
                PlayTriggerPrefab(msg.Target, prefab["HitPaticle"], null);
            });
            
            DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () =>
            {
                msg.Target.TrySetLeaderHalfHp();
            });
        }
#endif
        
        [Melvezo.Handler]
        private void OnHandle(TransformCharacterTriggerMessage msg)
        {
            Character character = msg.From.Character;

            if (character == null)
            {
                return;
            }

            // Objects are cleared before the new card data is set so nothing spawned for the old
            // card stays on the new one.
            character.DespawnAndDestroyObjects();

            character.SetCardDesc(msg.CardDesc);
            character.SetATK(msg.Attack);
            character.SetHP(msg.Hp);
        }
        
        [Melvezo.Handler]
        private void OnHandle(BlackPantherManWithoutFearTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Character character = msg.From.Character;
            
            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["BlackExplosion"]);
                PlayTriggerPrefab(msg.From, prefab["BlackPawChange"]);
                PlayTriggerPrefab(msg.From, prefab["BlackAttack"]);
            });
            
            DOVirtualEx.DelayedCallFix(timing["AttackStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["BlackClawUD"], null);
            });

            List<string> keys = new List<string>();
            keys.Add("UpTargetHitTime");
            keys.Add("RightTargetHitTime");
            keys.Add("DownTargetHitTime");
            keys.Add("LeftTargetHitTime");

            for(int i = 0; i < msg.Targets.Count; i++)
            {
                // Only four directional hit times exist (up, right, down, left), so targets past
                // the fourth get no BlackHit effect; target i is paired with keys[i] in that
                // order.
                if (i >= keys.Count)
                    break;

                Slot slot = msg.Targets[i];

                // Hit times are offsets from the attack start, so with AttackStartTime 0.5 and
                // RightTargetHitTime 0.2 the second target is hit at 0.7.
                DOVirtualEx.DelayedCallFix(timing["AttackStartTime"] + timing[keys[i]], () =>
                {
                    PlayTriggerPrefab(slot, prefab["BlackHit"], null);
                }); 
            }
        }
        
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: hooks PlayableDirectorHelper.OnSignalEmitted/helper.Character.SpriteRenderer, a signal/sprite-character model this code does not hold.
        [Melvezo.Handler]
        private void OnHandle(BlackPantherModernStartTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            // PlayTriggerPrefab must return an object here; GetComponent is called on it without a
            // null check.
            GameObject gobj = PlayTriggerPrefab(msg.From, prefab["Start"]);
            PlayableDirectorHelper helper = gobj.GetComponent<PlayableDirectorHelper>();
            
            // The handler only exists for five seconds; a BlackPantherModernTriggerMessage
            // arriving later is not handled here and no signal listener is attached.
            DynamicPresentationHandler.SetExpiringMessageHandler<BlackPantherModernTriggerMessage>((message) =>
            {
                var trigger = message.Trigger;
                if (helper == null)
                {
                    return;
                }
                
                // Each handled message adds another listener to the same helper, so every signal
                // starts one invert tween per handled message.
                helper.OnSignalEmitted += (obj) =>
                {
                    Tween tween = helper.Character.SpriteRenderer.material.DOFloat(1, "_InvertToggle", 0.3f).SetEase(Ease.InOutBack);
                    // The tween is stored on the trigger so whoever owns TriggerInvertTweens can
                    // reach the running tweens later.
                    trigger.TriggerInvertTweens.Add(tween);
                };
            }, 5.0f);
        }
#endif
        
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: applies damage through Hit with ProjectileData/CardPresentationData.HitDelay and TriggerForceHpModGroup, a damage-group model this code does not hold.
        [Melvezo.Handler]
        private void OnHandle(BlackPantherModernTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            
            PlayTriggerPrefab(msg.From, prefab["Reflect"], null);
            PlayTriggerPrefab(msg.FirstTarget, prefab["Attack"], null);
            
            DOVirtualEx.DelayedCallFix(timing["HitDelay"], () =>
            {
                Hit(msg.Trigger.HitData, msg.Targets, true, DefaultProjectileData.HitDelay, msg.Trigger.TriggerForceHpModGroup);
            });
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: applies damage through Hit with ProjectileData/CardPresentationData.HitDelay and TriggerForceHpModGroup, a damage-group model this code does not hold.
        [Melvezo.Handler]
        private void OnHandle(KineticEnergyTriggerMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            
            PlayTriggerPrefab(msg.From, prefab["Start"]);
            
            DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["Pulse"]);
                Hit(msg.Trigger.HitData, msg.Targets, true, DefaultProjectileData.HitDelay, msg.Trigger.TriggerForceHpModGroup);
            });
        }
#endif
        
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: applies damage through Hit with ProjectileData/CardPresentationData.HitDelay and TriggerForceHpModGroup, a damage-group model this code does not hold.
        [Melvezo.Handler]
        private void OnHandle(BlackPantherMWFLeaderSkillTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            CharacterHitData characterHitData = msg.Trigger.HitData;
            
            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["BlackExplosion"]);
            });
            
            DOVirtualEx.DelayedCallFix(timing["SlashStartTime"], () =>
                                       {
                                           PlayTriggerPrefab(msg.From, prefab["BlackSlash"]);
                                       });
            
            DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () =>
            {
                // Uses the default card's HitDelay here, unlike the other handlers, which use the
                // default projectile HitDelay.
                Hit(characterHitData, msg.Targets, false, DefaultData.HitDelay, msg.Trigger.TriggerForceHpModGroup);
            });
        }
#endif
        
        [Melvezo.Handler] 
        private void OnHandle(SimpleHitMessage msg)
        {
            var hitData = msg.Trigger.HitData;

            foreach (Slot t in msg.Targets)
            {
                var target = t.Character;
                // Slots with a character take damage and show the hit on its billboard; empty
                // slots only show the hit on the slot.
                if (target != null)
                {
                    CharacterPlayDamaged(target, hitData);
                    EffectTool.PlayOnce("Prefabs/FX/Eff_hit", target.BillboardTransform, true);
                    continue;
                }

                EffectTool.PlayOnce("Prefabs/FX/Eff_hit", t.transform, true);
            }
        }

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: clears shots through DestroyProjectiles, a projectile registry this code does not hold.
        [Melvezo.Handler]
        private void OnHandle(SimpleMagicMessage msg)
        {
            var hitData = msg.Trigger.HitData;
            
            foreach (Slot t in msg.Targets)
            {
                Character target = t.Character;

                if (target != null)
                {
                    EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Thanos_Attack", target.BillboardTransform, true);
                    // Damage waits msg.HitDelay after the attack effect starts, and projectiles
                    // under the billboard are removed at the same time.
                    DOVirtualEx.DelayedCallFix(msg.HitDelay, () =>
                    {
                        CharacterPlayDamaged(target, hitData);
                        DestroyProjectiles(target.BillboardTransform);
                    });
                    continue;
                }

                EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Thanos_Attack", t.transform, true);
            }
        }
#endif

        [Melvezo.Handler]
        private void OnHandle(SimpleSlashTriggerMessage msg)
        {
            Character character = msg.Target.Character;
            var timing = msg.Trigger.TriggerTiming;
            var hitData = msg.Trigger.HitData;
            var prefab = msg.Trigger.TriggerPrefab;
            
            var rotZ = 0f;
            // Flips the slash 180 degrees when the target is to the right of the source.
            if (msg.From.Column < msg.Target.Column)
                rotZ = 180;

            if (prefab.ContainsKey("Self"))
            {
                var gobj = EffectTool.PlayOnce(prefab["Self"].Prefab, msg.From.Character.BillboardTransform,
                    true);
                var rotChild = gobj.FindChildByName("Slash_Rot");
                var rot = rotChild.transform.localEulerAngles;

                rotChild.transform.localEulerAngles = rot.OverrideY(rotZ);
            }

            DOVirtualEx.DelayedCallFix(timing["HitDelay"], () =>
            {
                if (prefab.ContainsKey("Hit"))
                {
                    EffectTool.PlayOnce(prefab["Hit"].Prefab, msg.Target.Character.BillboardTransform, true);
                }
                CharacterPlayDamaged(character, hitData);
            });
        }
    }
}
