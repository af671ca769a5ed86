using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.DuelScene
{
        internal partial class TriggerShotModule : TriggerShotModuleBase
        {
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TriggerActivate/CharacterEffect/FindRootEffect/BattlefieldBoard.ShowLinkOf/TriggerPresentationData.RootTargetPivot, helpers of another presentation model (TriggerActivate/CharacterEffect family) that this code does not hold.
            /// <summary>
            /// Handlers are found through the Handler attribute; NoInlining keeps each one a
            /// separate method that the JIT will not inline into a caller.
            /// </summary>
            [Handler]
            [MethodImpl(MethodImplOptions.NoInlining)]
            void BlackPantherHandle(BlackPantherTriggerMessage msg)
            {
                var character = msg.From.Character;
                var sourceName = character.Card.Name;
            
                var timing = msg.Trigger.TriggerTiming;
                var prefab = msg.Trigger.TriggerPrefab;
            
                // The effects all start together when the EffectStartTime delay fires, so their
                // relative timing within that moment comes only from their own lifetimes.
                DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
                {
                    TriggerActivate(msg.Trigger);
                    
                    CharacterEffect(character, prefab["Main"]);
            
                    // The root effect lasts until 0.2 seconds before the "end" timing value, e.g.
                    // an end of 1.5 gives 1.3. The link for the pivot is looked up when the delay
                    // fires, not when the message arrives.
                    FindRootEffect(prefab["RootParalyze"],
                        msg.BattlefieldBoard.ShowLinkOf(msg.Trigger.RootTargetPivot), timing["end"] - 0.2f);
                });
            }
#endif
            
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls CharacterEffect/SpeedLine, helpers of another presentation model (TriggerActivate/CharacterEffect family) that this code does not hold.
            [Handler]
            [MethodImpl(MethodImplOptions.NoInlining)]
            void RhinoPreHandle(RhinoPrePresentationTriggerMessage msg)
            {
                var character = msg.From.Character;
                
                var timing = msg.Trigger.TriggerTiming;
                var prefab = msg.Trigger.TriggerPrefab;

                DOVirtualEx.DelayedCallFix(timing["RhinoEffectStartTime"], () =>
                {
                    // Three impact-and-ground pairs are spawned in the same frame; the loop adds
                    // no spacing between them.
                    for(int i=0; i<3; ++i)
                        CharacterEffect(character, prefab["RhinoImpact"], prefab["RhinoGround"]);
                });
                
                DOVirtualEx.DelayedCallFix(timing["SpeedlineStartTime"], () =>
                {
                    SpeedLine(prefab["Speedline"]);    
                });
            }
#endif
            
            [Handler]
            [MethodImpl(MethodImplOptions.NoInlining)]
            void RhinoHandle(RhinoTriggerMessage msg)
            {
                                
                var timing = msg.Trigger.TriggerTiming;
                var prefab = msg.Trigger.TriggerPrefab;

                var slot = msg.FirstTarget;
                var peon = slot.Character;

                // The first hit plays at once, with no delay, as soon as the message is handled.
                CharacterPlayDamaged(peon, msg.Trigger.HitData, prefab["RhinoHit"]);

                // This removes the first target from the message's own list, so any other code
                // holding msg.Targets sees it without that slot from here on.
                msg.Targets.Remove(slot);

                DOVirtualEx.DelayedCallFix(timing["SecondHitStartTime"], () =>
                {
                    // FirstTarget is read again when the delay fires, after the removal above,
                    // rather than reusing the captured peon.
                    CharacterPlayDamaged(msg.FirstTarget.Character, msg.Trigger.HitData, prefab["RhinoHit"]);
                });
            }
            
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TriggerActivate/BattlefieldBoard.GetEnemyCharacterBoards/BattlefieldBoard.Transform/MakePositions/BattlefieldBoard.CellDistance/CalamitousPortalEffect, helpers of another presentation model (TriggerActivate/CharacterEffect family) that this code does not hold.
            [Handler]
            [MethodImpl(MethodImplOptions.NoInlining)]
            void OnHandle(CalamitousPortalTriggerMessage msg)
            {
                var timing = msg.Trigger.TriggerTiming;
                var prefabs = msg.Trigger.TriggerPrefab;
            
                // The material is loaded once when the message is handled and shared by every
                // portal spawned below.
                var mat =
                    BundleResources
                        .Load<Material>("Materials/Ch_slot_OpponentLeader_Spawn");

                DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
                {
                    TriggerActivate(msg.Trigger);                    
                });
                
                DOVirtualEx.DelayedCallFix(timing["Disappear"], () =>
                {
                    var slots = new List<Slot>();

                    // One slot per enemy board, being the first empty one at the moment the
                    // Disappear delay fires; the portal count therefore equals the number of enemy
                    // boards.
                    foreach (var board in msg.BattlefieldBoard.GetEnemyCharacterBoards(msg.From.Character))
                    {
                        slots.Add(board.GetFirstEmptySlot());
                    }

                    // The pivot and positions are both computed inside the delay, so they reflect
                    // the board at that time.
                    var pivot = GetPivotPositionAt(msg.BattlefieldBoard.Transform, prefabs["Disappear"]);
                    var poss = MakePositions(slots, msg.BattlefieldBoard.CellDistance);

                    foreach (var pos in poss)
                    {
                        CalamitousPortalEffect(pivot, pos, prefabs["Effect"], prefabs["CalamitousPortalHit"], mat);
                    }
                });
                
                // Enemy boards are told to change slots 0.4 seconds before the trigger's total
                // duration, e.g. a duration of 3.0 fires this at 2.6. The board list is fetched
                // again here rather than reused from the earlier callback.
                DOVirtualEx.DelayedCallFix(msg.Trigger.Duration - 0.4f, () =>
                {
                    foreach (var board in msg.BattlefieldBoard.GetEnemyCharacterBoards(msg.From.Character))
                    {
                        board.OnChangingSlot();
                    }
                });
            }
#endif
            
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TriggerActivate/BladeEffect/AbsorbEffect, helpers of another presentation model (TriggerActivate/CharacterEffect family) that this code does not hold.
            [Handler]
            [MethodImpl(MethodImplOptions.NoInlining)]
            void BladeEricHandle(BladeEricBrooksTriggerMessage msg)
            {
                var myCard = msg.From;
                var fromCharacter = myCard.Character;

                var timing = msg.Trigger.TriggerTiming;
                var prefab = msg.Trigger.TriggerPrefab;
                var headPosition = Vector3.zero;
                // Pivot is the only optional prefab key in this handler; without it the blades
                // start from the world origin. Every other key is read without a check, so the
                // trigger data must supply it.
                if (prefab.ContainsKey("Pivot"))
                {
                    // The head position is taken once, when the message is handled, and does not
                    // follow the character if it moves before the blades fire.
                    headPosition = GetPivotPositionAt(fromCharacter.BillboardTransform, prefab["Pivot"]);
                }
                DOVirtualEx.DelayedCallFix(timing["TriggerBlinkStartTime"], () =>
                {
                    TriggerActivate(msg.Trigger);
                });
                
                DOVirtualEx.DelayedCallFix(timing["BladeEffectStartTime"], () =>
                {
                    var targetSlots = msg.Targets;
                       
                    // At most two blades are shown; with fewer targets the loop stops early, and
                    // with none it shows nothing.
                    for (int i = 0; i < 2; i++)
                    {
                        if (i >= targetSlots.Count)
                            break;
                       
                        var slot = targetSlots[i];
                        
                        BladeEffect(slot, headPosition, "Blade");
                    }
                });
                
                DOVirtualEx.DelayedCallFix(timing["AbsorbStartTime"], () =>
                {
                    // The absorb effect is spawned five times, independent of how many targets
                    // were hit.
                    AbsorbEffect(fromCharacter, num:5);
                });
            }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TriggerActivate/EnemyTraceMainCharacter/TargetCameraShake, helpers of another presentation model (TriggerActivate/CharacterEffect family) that this code does not hold.
             [Handler]
            [MethodImpl(MethodImplOptions.NoInlining)]
            void ExecutionerHandle(SkurgeExecutionerTriggerMessage msg)
            {
                var timing = msg.Trigger.TriggerTiming;
                var prefab = msg.Trigger.TriggerPrefab;
                var fromCharater = msg.From.Character;
             
                DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
                {
                    TriggerActivate(msg.Trigger);
                    EnemyTraceMainCharacter(fromCharater, prefab["Main"]);
                });
                
                DOVirtualEx.DelayedCallFix(timing["ShakeStartTime"], () =>
                {
                    // The shake is chosen by a fixed number here, while the other shake in this
                    // file passes the source card's team.
                    TargetCameraShake(msg.FirstTarget, 100001);
                });
                
                DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () =>
                {
                    CharacterPlayDamaged(msg.FirstTarget.Character, msg.Trigger.HitData, prefab["Hit"]);    
                });
            }
#endif
            
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TriggerActivate/CharacterEffect/TargetCameraShake, helpers of another presentation model (TriggerActivate/CharacterEffect family) that this code does not hold.
            [Handler]
            [MethodImpl(MethodImplOptions.NoInlining)]
            void OnHandle(SifTriggerMessage msg)
            {
                var timing = msg.Trigger.TriggerTiming;
                var prefabs = msg.Trigger.TriggerPrefab;
                var fromCharater = msg.From.Character;
             
                DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
                {
                    TriggerActivate(msg.Trigger);
                    CharacterEffect(fromCharater, prefabs["Cyan"]);
                });
                
                DOVirtualEx.DelayedCallFix(timing["ShakeStartTime"], () =>
                {
                    TargetCameraShake(msg.FirstTarget, 100001);
                });
                
                DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () =>
                {
                    CharacterPlayDamaged(msg.FirstTarget.Character, msg.Trigger.HitData, prefabs["Cut"]);    
                });
            }
#endif
            
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TriggerActivate/EnemyTraceMainCharacter/SoulManaChange/Team, helpers of another presentation model (TriggerActivate/CharacterEffect family) that this code does not hold.
            [Handler]
            [MethodImpl(MethodImplOptions.NoInlining)]
            void LokiHandle(LokiTriggerMessage msg)
            {
                var timing = msg.Trigger.TriggerTiming;
                var prefab = msg.Trigger.TriggerPrefab;
                var fromCharacter = msg.From.Character;
                
                DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
                {
                    TriggerActivate(msg.Trigger);
                    EnemyTraceMainCharacter(fromCharacter, prefab["Main"]);
                });
                
                DOVirtualEx.DelayedCallFix(timing["Change"], () =>
                    {
                        // Both teams get a shatter, each with its own prefab, in the same frame.
                        SoulManaChange(msg.BattlefieldBoard, prefab["SoulManaShatter"], Team.Green); 
                        SoulManaChange(msg.BattlefieldBoard, prefab["ManaSoulShatter"], Team.Blue);
                    }
                );
            }
#endif
        
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TriggerActivate/CharacterEffect/TargetCameraShake/CardDesc.Team, helpers of another presentation model (TriggerActivate/CharacterEffect family) that this code does not hold.
            [Handler]
            [MethodImpl(MethodImplOptions.NoInlining)]
            void SquirrelGirlHandle(SquirrelGirlTriggerMessage msg)
            {
                var timing = msg.Trigger.TriggerTiming;
                var prefab = msg.Trigger.TriggerPrefab;
                var character = msg.From.Character;
                
                DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
                {
                    TriggerActivate(msg.Trigger);
                    CharacterEffect(character, prefab["Main"]);
                });
                
                DOVirtualEx.DelayedCallFix(timing["ShakeStartTime"], () =>
                {
                    // The card's team picks the shake for the first target.
                    TargetCameraShake(msg.FirstTarget, character.Card.Team);
                });
            }
#endif
            
            [Handler]
            [MethodImpl(MethodImplOptions.NoInlining)]
            void PublicEnemyHandle(PublicEnemyTriggerMessage msg)
            {
                // No timing data is used: the centre target blinks red and every target in the
                // list blinks white immediately. The centre target is not excluded from the list,
                // so if it is also listed it receives both blinks.
                var character = msg.Target.Character;
                EffectFactory.RedBlink(character);
                
                foreach (var slot in msg.Targets)
                {
                    Character enemyCharacter = slot.Character;
                    
                    EffectFactory.WhiteBlink(enemyCharacter);
                }
            }
            
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TriggerActivate/CharacterEffect/ProjectileEffect, helpers of another presentation model (TriggerActivate/CharacterEffect family) that this code does not hold.
            [Handler]
            [MethodImpl(MethodImplOptions.NoInlining)]
            void OnHandle(TyphoidMaryTriggerMessage msg)
            {
                var timing = msg.Trigger.TriggerTiming;
                var prefab = msg.Trigger.TriggerPrefab;
                
                var fromCharacter = msg.From.Character;
                // The hand position is captured when the message arrives, before any delay, so
                // projectiles leave from where the hand was then.
                var handPosition = GetPivotPositionAt(fromCharacter.BillboardTransform, prefab["Pivot"]);

                DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
                {
                    TriggerActivate(msg.Trigger);
                    CharacterEffect(fromCharacter, prefab["Blue"]);
                });
                
                DOVirtualEx.DelayedCallFix(timing["ProjectileStartTime"], () =>
                {
                    // One projectile per target, all launched in the same frame; an empty target
                    // list launches none.
                    foreach (var slot in msg.Targets)
                    {
                        ProjectileEffect(handPosition, slot, prefab["BreathSmall"], 
                            prefab["ImpactSmall"],
                            prefab["Spray"]);
                    }
                });
            }
#endif
            
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TriggerActivate/CharacterEffect/SpiralClockEffect, helpers of another presentation model (TriggerActivate/CharacterEffect family) that this code does not hold.
            [Handler]
            [MethodImpl(MethodImplOptions.NoInlining)]
            void OnHandle(PurpleManTriggerMessage msg)
            {
                var timing = msg.Trigger.TriggerTiming;
                var prefab = msg.Trigger.TriggerPrefab;
                var fromCharacter = msg.From.Character;

                DOVirtualEx.DelayedCallFix(timing["SelfEffectStartTime"], () =>
                {
                    TriggerActivate(msg.Trigger);
                    CharacterEffect(fromCharacter, prefab["Self"]);
                });
                
                // The debuff and the smaller follow-up use the same target list at two separate
                // times, so each target gets two spiral effects.
                DOVirtualEx.DelayedCallFix(timing["DebuffStartTime"], () =>
                {
                    foreach (var slot in msg.Targets)
                    {
                        SpiralClockEffect(slot, prefab["Debuff"]);
                    }
                });
                
                DOVirtualEx.DelayedCallFix(timing["ChangeValueStartTime"], () =>
                {
                    foreach (var slot in msg.Targets)
                    {
                        SpiralClockEffect(slot, prefab["Small"]);
                    }
                });
            }
#endif
            
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TriggerActivate/CharacterEffect/CardDesc.OwnerCharacter, helpers of another presentation model (TriggerActivate/CharacterEffect family) that this code does not hold.
            [Handler]
            [MethodImpl(MethodImplOptions.NoInlining)]
            void OnHandle(SandmanTriggerMessage msg)
            {
                
                var prefab = msg.Trigger.TriggerPrefab;
                var timing = msg.Trigger.TriggerTiming;
                var fromCharacter = msg.From.Character;

                DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
                {
                    TriggerActivate(msg.Trigger);
                    CharacterEffect(fromCharacter, prefab["Disappear"]);
                    
                });
                
                DOVirtualEx.DelayedCallFix(timing["Target"], () =>
                {
                    // The second effect plays on the card's owner character, not on the triggering
                    // character.
                    CharacterEffect(fromCharacter.Card.OwnerCharacter, prefab["Target"]);                 
                });
                
            }
#endif
            
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TriggerActivate/ProjectileEffect/BattlefieldBoard.StealEnemySlot, helpers of another presentation model (TriggerActivate/CharacterEffect family) that this code does not hold.
            [Handler]
            [MethodImpl(MethodImplOptions.NoInlining)]
            void OnHandle(BlackWidowTriggerMessage msg)
            {
                var prefab = msg.Trigger.TriggerPrefab;
                var timing = msg.Trigger.TriggerTiming;
                
                var character = msg.From.Character;
                var hud = msg.BattlefieldBoard;
                
                // Captured at handling time, as in the other projectile handlers.
                var handPosition = GetPivotPositionAt(character.BillboardTransform, prefab["Pivot"]);
                
                DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
                {
                    TriggerActivate(msg.Trigger);
                    // The slot is chosen by StealEnemySlot when the delay fires, not when the
                    // message arrives.
                    ProjectileEffect(handPosition, hud.StealEnemySlot(), prefab["Projectile"], 
                        prefab["BlackWidow"], prefab["Spray"]);
                });
                
                DOVirtualEx.DelayedCallFix(timing["StealTime"], () => { });
                
                DOVirtualEx.DelayedCallFix(timing["EndTime"], () => { });
            }
#endif
            
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TriggerActivate/CharacterEffect/ProjectileEffect/BattlefieldBoard.StealEnemySlot/SpiralClockEffect, helpers of another presentation model (TriggerActivate/CharacterEffect family) that this code does not hold.
            [Handler]
            [MethodImpl(MethodImplOptions.NoInlining)]
            void OnHandle(JessicaJonesTriggerMessage msg)
            {
                var prefab = msg.Trigger.TriggerPrefab;
                var timing = msg.Trigger.TriggerTiming;
                
                var fromCharacter = msg.From.Character;
                var hud = msg.BattlefieldBoard;
                
                DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
                {
                    TriggerActivate(msg.Trigger);
                    CharacterEffect(fromCharacter, prefab["Jessica"]);
                    
                    // The projectile starts from the SlotGather prefab entry rather than from a
                    // character pivot.
                    ProjectileEffect(prefab["SlotGather"], hud.StealEnemySlot(), prefab["BlackWidow"], prefab["Debuff"]);
                });
                
                DOVirtualEx.DelayedCallFix(timing["SlotGather"], () =>
                {
                    foreach(Slot slot in msg.Targets)
                    {
                        SpiralClockEffect(slot, prefab["Target"]);
                    }
                });
                
                DOVirtualEx.DelayedCallFix(timing["SecondSparkle"], () =>
                {

                });
                
                DOVirtualEx.DelayedCallFix(timing["StealTime"], () =>
                {
                    
                });
            }
#endif
            
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TriggerActivate/DissolveEffect/SlotWavyEffect/Slot.AppliedCard/EachWavyEffect/Thugs4Lyfe, helpers of another presentation model (TriggerActivate/CharacterEffect family) that this code does not hold.
            [Handler]
            [MethodImpl(MethodImplOptions.NoInlining)]
            void ThanosHandle(ThanosTriggerMessage msg)
            {
                var prefab = msg.Trigger.TriggerPrefab;
                var timing = msg.Trigger.TriggerTiming;
                
                DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
                {
                    TriggerActivate(msg.Trigger);
                    DissolveEffect(prefab["CharacterEffect"]);
                });
                
                DOVirtualEx.DelayedCallFix(timing["SlotEffectStartTime"], () =>
                {
                    SlotWavyEffect(prefab["SlotEffect"]);
                });

                DOVirtualEx.DelayedCallFix(timing["EachEffectStartTime"], () =>
                {
                    List<Slot> slots = new List<Slot>();

                    slots = msg.Targets;

                    // The sort runs in place on the message's list: slots farthest from the
                    // board's local origin come first, because b is compared to a. Squared length
                    // gives the same order as distance without a square root, e.g. (3,4,0) has 25
                    // and sorts before (1,1,0) with 2.
                    slots.Sort(
                        delegate (Slot a, Slot b)
                        {
                            return Vector3.SqrMagnitude(b.transform.localPosition).CompareTo(Vector3.SqrMagnitude(a.transform.localPosition));
                        }    
                    );

                    foreach (var slot in slots)
                    {
                        // Slots with no applied card get no per-slot effect, though they still
                        // keep their place in the sorted list.
                        if (slot.AppliedCard != null)
                        {
                            // The global flag selects the scaled-down variant of the per-slot
                            // prefab.
                            EachWavyEffect(slot, Thugs4Lyfe.Twigleg.AmstrongPennyWorth
                                ? prefab["Each_scaled_down"]
                                : prefab["Each"]);
                        }
                    }
                });
            }
#endif
            
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TriggerActivate/EnemyTraceMainCharacter/BattlefieldBoard.GetCenterPosition/DoctorOctoupsTentacles, helpers of another presentation model (TriggerActivate/CharacterEffect family) that this code does not hold.
            [Handler]
            [MethodImpl(MethodImplOptions.NoInlining)]
            void DoctorOctoupsHandle(DoctorOctopusTriggerMessage msg)
            {
                var timing = msg.Trigger.TriggerTiming;
                var fromCharacter = msg.From.Character;


                DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
                {
                    TriggerActivate(msg.Trigger);
                    EnemyTraceMainCharacter(fromCharacter, msg.Trigger.TriggerPrefab["Main"]);
                });
                
                DOVirtualEx.DelayedCallFix(timing["RobotArmsStartTime"], () =>
                {
                    var tentacleSlots = new List<Slot>();

                    tentacleSlots = msg.Targets;
                    // The tentacles are placed once, at the centre of all targets, rather than
                    // once per target.
                    var center = msg.BattlefieldBoard.GetCenterPosition(tentacleSlots);
                    DoctorOctoupsTentacles(center, msg.Trigger.TriggerPrefab["Ground"], msg.Trigger.TriggerPrefab["Tentacle"]);
                });
            }
#endif
            
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TriggerActivate/CharacterEffect/CarnageEffect, helpers of another presentation model (TriggerActivate/CharacterEffect family) that this code does not hold.
            [Handler]
            [MethodImpl(MethodImplOptions.NoInlining)]
            void CarnageHandle(VenomEdwardBrockTriggerMessage msg)
            {
                var timing = msg.Trigger.TriggerTiming;
                var fromCharacter = msg.From.Character;
                var prefab = msg.Trigger.TriggerPrefab;
                
                DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
                {
                    TriggerActivate(msg.Trigger);
                    CharacterEffect(fromCharacter, prefab["Main"]);
                });
                
                DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () =>
                {
                    var slots = msg.Targets;

                    // Each callback sorts msg.Targets again, since the list is shared and could
                    // change between the delays; the order is farthest from the board origin
                    // first.
                    slots.Sort(
                        delegate (Slot a, Slot b)
                        {
                            return Vector3.SqrMagnitude(b.transform.localPosition).CompareTo(Vector3.SqrMagnitude(a.transform.localPosition));
                        }    
                    );
                    
                    foreach (var slot in slots)
                    {
                        // Hits play farthest-first in the same frame, so the order only matters to
                        // whatever the damaged call sequences internally.
                        CharacterPlayDamaged(slot.Character, msg.Trigger.HitData, prefab["Hit"]);
                    }
                });
                
                DOVirtualEx.DelayedCallFix(timing["PieceStartTime"], () =>
                {
                    var slots = msg.Targets;

                    slots.Sort(
                        delegate (Slot a, Slot b)
                        {
                            return Vector3.SqrMagnitude(b.transform.localPosition).CompareTo(Vector3.SqrMagnitude(a.transform.localPosition));
                        }    
                    );
                    
                });
                
                DOVirtualEx.DelayedCallFix(timing["EndEffectStartTime"], () =>
                {
                    var slots = msg.Targets;

                    slots.Sort(
                        delegate (Slot a, Slot b)
                        {
                            return Vector3.SqrMagnitude(b.transform.localPosition).CompareTo(Vector3.SqrMagnitude(a.transform.localPosition));
                        }    
                    );
                                        
                    // The end effect follows the same farthest-first order as the hits.
                    foreach (var slot in slots)
                    {
                        CarnageEffect(slot, prefab["Asset"], prefab["Ground"], prefab["Decal"]);
                    }
                }); 
            }
#endif
            
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TriggerActivate/CharacterEffect/DormammuPreEffect/Slot.Team/DormammuEffect, helpers of another presentation model (TriggerActivate/CharacterEffect family) that this code does not hold.
            [Handler]
            [MethodImpl(MethodImplOptions.NoInlining)]
            void OnHandle(DormammuTriggerMessage msg)
            {
                var prefabs = msg.Trigger.TriggerPrefab;
                var timing = msg.Trigger.TriggerTiming;
                
                DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
                {
                    TriggerActivate(msg.Trigger);
                    CharacterEffect(msg.From.Character, prefabs["Main"]);
                });
                
                DOVirtualEx.DelayedCallFix(timing["SlotStartTime"], () =>
                {
                    // The pre-effect covers the team's board as a whole; the targets are only used
                    // by the front effect below.
                    DormammuPreEffect(msg.From.Team, msg.BattlefieldBoard, prefabs["Pre_slots"], prefabs["Ground"]);
                });
                
                DOVirtualEx.DelayedCallFix(timing["SlotFrontTime"], () =>
                {
                    // Slot_front is given the same Ground prefab as the pre-effect, so both phases
                    // share that ground visual.
                    DormammuEffect(msg.From.Team, msg.BattlefieldBoard, msg.Targets, prefabs["Slot_front"], prefabs["Ground"]);
                    
                });
            }
#endif
        }
}   
