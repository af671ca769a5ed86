/*
 * Nested context classes hold the state of several trigger presentations so that DOTween callbacks
 * and timeline actions can reach it after the method that built them has returned. In aii,
 * PlayStartTimeline stores a timeline that PlayBeam's closing FinishBeam step replays, so
 * PlayStartTimeline has to run first. PlayBeam builds one sequence: float the caster up, show the
 * beam, sweep its end to each target in turn while dealing damage, then remove the beam and lower
 * the caster. CollectorContext stores callbacks in a director's ActionPool under string keys, and
 * those callbacks fire projectiles or update HUD resource counts. The other contexts forward a
 * stored message and prefab table to the module, or write a tween value into a material.
 */
using ZenviRen.Data;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    internal partial class TriggerShotModule : TriggerShotModuleBase
    {
        private sealed partial class aii
        {
            /// <summary>
            /// Plays the "Start" prefab once under the caster's figure transform and keeps the
            /// director in startTimeline, where FinishBeam later reads it.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void PlayStartTimeline()
            {
                // The position is worked out before spawning, from the caster's billboard and the
                // "Pivot" entry; a missing key in the prefab dictionary throws
                // KeyNotFoundException.
                UnityEngine.Vector3 pivotPosition = htb.GetPivotPositionAt(fromCharacter.BillboardTransform, prefab["Pivot"]);
                startTimeline = ZenviRen.CommonTools.DirectorTool.PlayOnce(prefab["Start"].Prefab, fromCharacter.FigureTransform, null, null, true);
                // Moves the spawned timeline to the pivot point, which can differ from the parent
                // it was spawned under.
                startTimeline.transform.position = pivotPosition;
            }

            /// <summary>
            /// Builds one appended sequence. With two targets it runs FloatUp, a wait, ShowBeam, a
            /// move to target 1 over FirstBeamDelay, a hit, ShowBlackLine, a move to target 2 over
            /// EachTargetDelay, a hit, then FinishBeam and ReturnDown. With no targets it goes
            /// straight from ShowBeam to FinishBeam, and the black line is never shown.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void PlayBeam()
            {
                ZenviRen.DuelScene.TriggerShotModule.aii.BeamContext beamContext = new TriggerShotModule.aii.BeamContext();
                beamContext.owner = this;
                // The beam comes from the effect pool under htb.Root, and FinishBeam hands it back
                // to the same pool.
                beamContext.beam = ZenviRen.Presentation.EffectPrefabPool.Spawn(prefab["Beam"].Prefab, htb.Root, null);
                beamContext.startPivot = Melvezo.TransformExtMethod.FindChildByName(beamContext.beam.transform, "Pivot");
                beamContext.endPivot = Melvezo.TransformExtMethod.FindChildByName(beamContext.beam.transform, "MovePivot");
                beamContext.blackLine = Melvezo.TransformExtMethod.FindChildByName(beamContext.beam.transform, "BlackLine");
                // The beam and its black line start hidden so nothing shows while the caster
                // floats up; ShowBeam and ShowBlackLine turn them on later.
                beamContext.beam.SetActive(false);
                Melvezo.ComponentExtMethod.SetActive(beamContext.blackLine, false);
                // Marks the first target, which gets FirstBeamDelay and the black line; every
                // later target uses EachTargetDelay.
                bool isFirst = true;
                DG.Tweening.Sequence sequence = DG.Tweening.DOTween.Sequence();
                IxmeZa.DOTweenEx.AppendCallbackFix(sequence, new DG.Tweening.TweenCallback(beamContext.FloatUp));
                // The wait uses the same FloatingDuration passed to BounceUp in FloatUp, plus a
                // hold, so the beam appears only after the float has had its full time.
                IxmeZa.DOTweenEx.AppendIntervalFix(sequence, timing["FloatingDuration"] + timing["FloatingHoldDelay"]);
                IxmeZa.DOTweenEx.AppendCallbackFix(sequence, new DG.Tweening.TweenCallback(beamContext.ShowBeam));
                // Targets are visited in the order msg.Targets enumerates them, and each gets its
                // own TargetContext so its HitTarget callback damages that slot's character.
                foreach (ZenviRen.Data.Slot slot in msg.Targets)
                {
                    ZenviRen.DuelScene.TriggerShotModule.aii.TargetContext targetContext = new TriggerShotModule.aii.TargetContext();
                    targetContext.owner = this;
                    targetContext.beamContext = beamContext;
                    float duration = isFirst ? timing["FirstBeamDelay"] : timing["EachTargetDelay"];
                    targetContext.targetCharacter = slot.Character;
                    // The destination is read from the slot now, while the sequence is built.
                    // Because DOTween takes a tweener's start value when it first runs, each move
                    // begins where the previous move left endPivot.
                    DG.Tweening.Tweener tweener = beamContext.endPivot.transform.DOMove(slot.transform.position, duration, false);
                    tweener.SetEase<DG.Tweening.Tweener>(easing["BeamEasing"]);
                    sequence.Append(tweener);
                    // Damage for a target is appended after its move, so it plays when the beam
                    // end arrives there.
                    IxmeZa.DOTweenEx.AppendCallbackFix(sequence, new DG.Tweening.TweenCallback(targetContext.HitTarget));
                    if (isFirst)
                    {
                        IxmeZa.DOTweenEx.AppendCallbackFix(sequence, new DG.Tweening.TweenCallback(targetContext.ShowBlackLine));
                        isFirst = false;
                    }
                }
                // Cleanup comes after all the target steps, so the beam stays until the last hit
                // has been called.
                IxmeZa.DOTweenEx.AppendCallbackFix(sequence, new DG.Tweening.TweenCallback(beamContext.FinishBeam));
                IxmeZa.DOTweenEx.AppendCallbackFix(sequence, new DG.Tweening.TweenCallback(beamContext.ReturnDown));
            }

            internal sealed partial class BeamContext
            {
                /// <summary>
                /// startPivot and endPivot are the "Pivot" and "MovePivot" children of the beam;
                /// ShowBeam puts both on the caster pivot and the sequence then moves only
                /// endPivot.
                /// </summary>
                public UnityEngine.Transform startPivot;
                public UnityEngine.Transform endPivot;
                public UnityEngine.Transform blackLine;
                public ZenviRen.DuelScene.TriggerShotModule.aii owner;
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                public BeamContext()
                {}

                /// <summary>
                /// Raises the caster by FloatingDistance; ReturnDown passes the negated distance to
                /// undo the same offset.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                internal void FloatUp()
                {
                    owner.fromCharacter.BounceUp(owner.timing["FloatingDuration"], owner.timing["FloatingDistance"], owner.easing["FloatingEase"]);
                }

                /// <summary>
                /// Reads the caster's pivot again at the moment of showing, not at spawn time, so
                /// any movement during the float is taken into account.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                internal void ShowBeam()
                {
                    UnityEngine.Vector3 pivotPosition = owner.htb.GetPivotPositionAt(owner.fromCharacter.BillboardTransform, owner.prefab["Pivot"]);
                    beam.SetActive(true);
                    // Putting both ends on one point starts the beam at zero length before the
                    // first move stretches it.
                    startPivot.transform.position = pivotPosition;
                    endPivot.transform.position = pivotPosition;
                }

                /// <summary>
                /// Returns the beam to the pool, then turns off the stored start timeline's object
                /// and calls Play on it; startTimeline must already have been set by
                /// PlayStartTimeline.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                internal void FinishBeam()
                {
                    ZenviRen.Presentation.EffectPrefabPool.Despawn(beam, true);
                    owner.startTimeline.SetActiveTimelineObject(false);
                    owner.startTimeline.Play();
                }

                /// <summary>
                /// Uses ReturnDuration and ReturnEase rather than the floating values, so the
                /// descent can be timed apart from the rise.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                internal void ReturnDown()
                {
                    owner.fromCharacter.BounceUp(owner.timing["ReturnDuration"], -owner.timing["FloatingDistance"], owner.easing["ReturnEase"]);
                }
            }

            internal sealed partial class TargetContext
            {
                public ZenviRen.DuelScene.TriggerShotModule.aii owner;
                public ZenviRen.DuelScene.TriggerShotModule.aii.BeamContext beamContext;
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                public TargetContext()
                {}

                /// <summary>
                /// Damages this context's target with the trigger's HitData and the "Hit" prefab,
                /// at the point the sequence places it after the beam's move.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                internal void HitTarget()
                {
                    owner.htb.CharacterPlayDamaged(targetCharacter, owner.msg.Trigger.HitData, owner.prefab["Hit"]);
                }

                /// <summary>
                /// Appended only after the first target's hit, so the line appears once, however
                /// many targets follow.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                internal void ShowBlackLine()
                {
                    Melvezo.ComponentExtMethod.SetActive(beamContext.blackLine, true);
                }
            }
        }

        private sealed partial class CollectorContext
        {
            /// <summary>
            /// Effect name played on hud.ResourcesIcon at the start of both the success and failure
            /// paths.
            /// </summary>
            public string iconEffect;
            /// <summary>
            /// Keys read from this table are "StartSuccess", "StartFailure", "ResourcePos1" and
            /// "ResourcePos2"; an absent key throws on lookup.
            /// </summary>
            public System.Collections.Generic.Dictionary<string, ZenviRen.Data.TriggerPrefab> prefab;
            public UnityEngine.RectTransform fromBillboard;
            public TheCollectorTriggerMessage msg;
            public ZenviRen.DuelScene.TriggerShotModule module;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public CollectorContext()
            {}

            /// <summary>
            /// Plays the success timeline on fromBillboard and stores FireProjectile under
            /// "FireProjectile" in its ActionPool, so whatever reads that pool finds it by that
            /// exact string.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void PlayStartSuccess()
            {
                ZenviRen.CommonTools.EffectTool.PlayOnce(iconEffect, hud.ResourcesIcon, true, null, null, false);
                ZenviRen.Presentation.PlayableDirectorHelper director = ZenviRen.CommonTools.DirectorTool.PlayOnce(prefab["StartSuccess"].Prefab, fromBillboard, null, null, true);
                director.ActionPool["FireProjectile"] = new System.Action<float>(FireProjectile);
            }

            /// <summary>
            /// The failure path plays on the sender's billboard from msg and stores
            /// DecreaseResource, which sets the resource count straight away without firing
            /// projectiles.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void PlayStartFailure()
            {
                ZenviRen.CommonTools.EffectTool.PlayOnce(iconEffect, hud.ResourcesIcon, true, null, null, false);
                ZenviRen.Presentation.PlayableDirectorHelper director = ZenviRen.CommonTools.DirectorTool.PlayOnce(prefab["StartFailure"].Prefab, msg.From.Character.BillboardTransform, null, null, true);
                director.ActionPool["DecreaseResource"] = new System.Action<float>(DecreaseResource);
            }

            /// <summary>
            /// The duration argument only matches the Action&lt;float&gt; shape of ActionPool. The
            /// wait before the HUD update comes from projectile data instead.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void FireProjectile(float duration)
            {
                ZenviRen.DuelScene.TriggerShotModule.CollectorContext.ResourceContext resourceContext = new TriggerShotModule.CollectorContext.ResourceContext();
                resourceContext.owner = this;
                // Both positions come from fromBillboard's pivots and are computed once, before
                // the sequence starts firing.
                resourceContext.resourcePosition1 = module.GetPivotPositionAt(fromBillboard, prefab["ResourcePos1"]);
                resourceContext.resourcePosition2 = module.GetPivotPositionAt(fromBillboard, prefab["ResourcePos2"]);
                // The OnScreen projectile data sets the wait, so UpdateResource runs after the
                // projectiles have had their Duration in flight.
                ZenviRen.Data.ProjectileBaseData projectileData = module.DefaultProjectileData.GetData(ZenviRen.Data.ProjectileType.OnScreen, false);
                DG.Tweening.Sequence sequence = DG.Tweening.DOTween.Sequence();
                IxmeZa.DOTweenEx.AppendCallbackFix(sequence, new DG.Tweening.TweenCallback(resourceContext.FireResources));
                IxmeZa.DOTweenEx.AppendIntervalFix(sequence, projectileData.Duration);
                IxmeZa.DOTweenEx.AppendCallbackFix(sequence, new DG.Tweening.TweenCallback(resourceContext.UpdateResource));
            }

            /// <summary>
            /// Applies the same ShardCount and ChangeShardCount pair that UpdateResource uses on
            /// the success path.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void DecreaseResource(float duration)
            {
                hud.SetResource(msg.ShardCount, msg.ChangeShardCount);
            }

            /// <summary>
            /// Holds the two launch points for one FireProjectile call, so its callbacks keep the
            /// positions worked out at that moment.
            /// </summary>
            internal sealed class ResourceContext
            {
                public UnityEngine.Vector3 resourcePosition1;
                public UnityEngine.Vector3 resourcePosition2;
                public ZenviRen.DuelScene.TriggerShotModule.CollectorContext owner;
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                public ResourceContext()
                {}

                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                internal void FireResources()
                {
                    // Fires two resources, one from each pivot, with true for the first and false
                    // for the second.
                    owner.hud.FireResourceToBoard(resourcePosition1, new bool?(true), null);
                    owner.hud.FireResourceToBoard(resourcePosition2, new bool?(false), null);
                    // The voice line is skipped for battle-line attacks, but the resources are
                    // still fired and the count still updates.
                    if (!owner.msg.IsBattleLineAttack)
                    {
                        owner.hud.PlayResourcesVoice(owner.msg.ShardCount, owner.msg.ChangeShardCount);
                    }
                }

                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                internal void UpdateResource()
                {
                    owner.hud.SetResource(owner.msg.ShardCount, owner.msg.ChangeShardCount);
                }
            }
        }

        /// <summary>
        /// Keeps a Surtur trigger message and its prefab table so that PlayStart can play the
        /// "Start" prefab from msg.From through the module base's PlayTriggerPrefab.
        /// </summary>
        private sealed class SurturContext
        {
            public SurturTriggerMessage msg;
            public System.Collections.Generic.Dictionary<string, ZenviRen.Data.TriggerPrefab> prefab;
            public ZenviRen.DuelScene.TriggerShotModule module;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public SurturContext()
            {}

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void PlayStart()
            {
                ((ZenviRen.DuelScene.TriggerShotModuleBase) module).PlayTriggerPrefab(msg.From, prefab["Start"], null);
            }
        }

        /// <summary>
        /// Keeps a Stick trigger message with its own hit data.
        /// </summary>
        private sealed class StickContext
        {
            public StickTriggerMessage msg;
            /// <summary>
            /// Passed to CharacterPlayDamaged in place of any hit data on the message, so the
            /// caller decides what the hit does.
            /// </summary>
            public ZenviRen.Data.CharacterHitData hitData;
            public System.Collections.Generic.Dictionary<string, ZenviRen.Data.TriggerPrefab> prefab;
            public ZenviRen.DuelScene.TriggerShotModule module;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public StickContext()
            {}

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void PlayHit()
            {
                module.CharacterPlayDamaged(msg.Target.Character, hitData, prefab["Hit"]);
            }
        }

        /// <summary>
        /// Each of the three slide contexts holds one image, and its SetSlide(float) fits a
        /// per-frame setter that writes t into the material's "_Slide" property.
        /// </summary>
        private sealed class FirstSlideContext
        {
            public UnityEngine.UI.Image image;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public FirstSlideContext()
            {}

            /// <summary>
            /// Goes through Graphic.material, so the value lands on whichever material that getter
            /// returns for this image.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void SetSlide(float t)
            {
                ((UnityEngine.UI.Graphic)image).material.SetFloat("_Slide", t);
            }
        }

        /// <summary>
        /// Works the same as FirstSlideContext, but for a second image, so a separate tween can
        /// drive it.
        /// </summary>
        private sealed class SecondSlideContext
        {
            public UnityEngine.UI.Image image;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public SecondSlideContext()
            {}

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void SetSlide(float t)
            {
                ((UnityEngine.UI.Graphic)image).material.SetFloat("_Slide", t);
            }
        }

        /// <summary>
        /// Works the same as the other slide contexts, for a third image.
        /// </summary>
        private sealed class ThirdSlideContext
        {
            public UnityEngine.UI.Image image;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public ThirdSlideContext()
            {}

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void SetSlide(float t)
            {
                ((UnityEngine.UI.Graphic)image).material.SetFloat("_Slide", t);
            }
        }
    }
}
