/*
 * Drives the projectile and hit presentation for several trigger message types, each handled by
 * its own Loudin overload. Every overload reads named prefabs, and usually timings, from
 * dictionaries on the message. It spawns projectiles or effects from the acting character (the
 * fromCharacter field, or msg.From) toward msg.Targets, and calls CharacterPlayDamaged when each
 * hit lands. Timing comes from nested completion callbacks, DOTween sequences,
 * InvokeEx.CoroutineLoop or SequenceLess delays. Every dictionary key a method reads must be
 * present, because Dictionary indexing throws KeyNotFoundException on a missing key.
 */
using ZenviRen.CommonTools;
using ZenviRen.Data;
using DG.Tweening;
using Melvezo;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    partial class TriggerShotModule : TriggerShotModuleBase
    {
        /// <summary>
        /// Two stages: one projectile flies from the source to the first target, and only when it
        /// lands do secondary projectiles fan out from that target's center to every other target.
        /// The Projectile prefab plays on the source first, and the first shot launches from its
        /// completion callback.
        /// </summary>
        public override void Loudin(DarkElfSorcererTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Prefab.Prefab;
            Dictionary<string, float> timing = msg.Trigger.Timing;
            Transform fromTransform = fromCharacter.BillboardTransform;
            PlayTriggerPrefab(msg.From, prefab["Projectile"], delegate
            {
                // An empty Targets list throws here, inside the callback, because index 0 is read
                // unconditionally.
                Slot firstTarget = msg.Targets[0];
                Transform firstCenter = firstTarget.Character.CharacterCenterTransform;
                // Copy the targets and drop the first so msg.Targets is left unchanged. For
                // targets A, B, C this gives first = A and rest = B, C.
                List<Slot> restTarget = new List<Slot>();
                restTarget.AddRange(msg.Targets);
                restTarget.RemoveAt(0);
                {
                    BaseProjectile projectile = ProjectileFactory.CreateProjectile(ProjectileType.Firearm, msg.Prefab.Prefab["Projectile"].Prefab);
                    projectile.Duration = timing["ProjectileDuration"];
                    // fromTransform was captured earlier, but its position is read only now, when
                    // the prefab callback runs.
                    projectile.Fire(fromTransform.position, firstCenter.position, delegate
                    {
                        // The first target uses the FirstTarget prefab, while the chained targets
                        // below use Hit.
                        CharacterPlayDamaged(firstTarget.Character, msg.Trigger.HitData, prefab["FirstTarget"]);
                        foreach (Slot item in restTarget)
                        {
                            Slot to = item;
                            Transform toCenter = to.Character.CharacterCenterTransform;
                            {
                                BaseProjectile projectile2 = ProjectileFactory.CreateProjectile(ProjectileType.Firearm, msg.Prefab.Prefab["Projectile"].Prefab);
                                // RestHitDelay is used as the flight duration of each chained
                                // shot. It is the gap between the first hit and each secondary
                                // hit.
                                projectile2.Duration = timing["RestHitDelay"];
                                // firstCenter.position is read at the moment of the first hit, so
                                // the chain starts wherever the first target is then.
                                projectile2.Fire(firstCenter.position, toCenter.position, delegate
                                {
                                    CharacterPlayDamaged(to.Character, msg.Trigger.HitData, prefab["Hit"]);
                                });
                            }
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Applies damage and plays the HitEffect prefab on each target's billboard immediately,
        /// with no projectile or delay. The prefab dictionary must contain HitEffect.
        /// </summary>
        private void PlayHitEffectEach(List<Slot> targets, CharacterHitData hitData, Dictionary<string, TriggerPrefab> prefab)
        {
            foreach (Slot target in targets)
            {
                Slot to = target;
                CharacterPlayDamaged(to.Character, hitData);
                EffectTool.PlayOnce(prefab["HitEffect"].Prefab, to.Character.BillboardTransform, true, null, null, false);
            }
        }

        /// <summary>
        /// Registers one InvokeEx.CoroutineLoop per target, passing Trigger.FrameCount and
        /// Trigger.Interval. Each invocation fires an arrow at that target and replays the Start
        /// prefab on the source.
        /// </summary>
        public override void Loudin(ShootArrowMessage msg)
        {
            Transform fromTransform = fromCharacter.BillboardTransform;
            Dictionary<string, TriggerPrefab> prefab = msg.Prefab.Prefab;
            foreach (Slot target in msg.Targets)
            {
                // Per-iteration local captured by the loop callback and the hit callback, so each
                // closure keeps its own target.
                Slot to = target;
                InvokeEx.CoroutineLoop(delegate
                {
                    {
                        // No prefab is passed, so the arrow's look comes from msg.ProjectileData.
                        BaseProjectile projectile = ProjectileFactory.CreateProjectile(ProjectileType.Default, null, msg.ProjectileData);
                        projectile.Fire(fromTransform.position, to.Character.CharacterCenterTransform.position, delegate
                        {
                            CharacterPlayDamaged(to.Character, msg.Trigger.HitData, prefab["Hit"]);
                        });
                    }
                    PlayTriggerPrefab(msg.From, prefab["Start"], null);
                }, msg.Trigger.FrameCount, msg.Trigger.Interval.Value, null);
            }
        }

        /// <summary>
        /// Throws one knife at every target at the same moment, with no stagger between them.
        /// </summary>
        public override void Loudin(Mithran_Templar_Trigger_Message msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Prefab.Prefab;
            Transform fromTransform = fromCharacter.BillboardTransform;
            CharacterHitData hitData = msg.Trigger.HitData;
            foreach (Slot target in msg.Targets)
            {
                Slot to = target;
                Transform toTransform = to.Character.CharacterCenterTransform;
                // The Projectile prefab is optional and the factory's default knife is used
                // without it. HitEffect is still read unconditionally on impact.
                BaseProjectile projectile = !prefab.ContainsKey("Projectile") ? ProjectileFactory.CreateProjectile(ProjectileType.Knife) : ProjectileFactory.CreateProjectile(ProjectileType.Knife, prefab["Projectile"].Prefab);
                projectile.Fire(fromTransform.position, toTransform.position, delegate
                {
                    CharacterPlayDamaged(to.Character, hitData, prefab["HitEffect"]);
                });
            }
        }

        /// <summary>
        /// Builds a single DOTween sequence that fires one beam per target, separated by
        /// EachTargetDelay. With 3 targets and a delay of 0.2, the beams fire at 0, 0.2 and 0.4 and
        /// the sequence ends at 0.6.
        /// </summary>
        public override void Loudin(BeamToCharacterMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Prefab.Prefab;
            Dictionary<string, float> timing = msg.Trigger.Timing;
            Sequence seq = DOTween.Sequence();
            RectTransform fromBillboard = msg.From.Character.BillboardTransform;
            ProjectileBaseData presData = msg.Trigger.ProjectileBaseData;
            TriggerPresentationData trigger = msg.Trigger;
            int i;
            for (i = 0; i < msg.Targets.Count; i++)
            {
                Slot to = msg.Targets[i];
                Transform transform = to.Character.CharacterCenterTransform;
                // The launch point is computed now from the Pivot prefab, but the target position
                // is read only when the beam actually fires.
                Vector3 fromPos = GetPivotPositionAt(fromBillboard, prefab["Pivot"]);
                // Start is optional. All Start effects are played immediately during the loop, not
                // through the sequence, so they all appear at the launch point at once.
                if (prefab.ContainsKey("Start"))
                {
                    GameObject point = PlayTriggerPrefab(msg.From, prefab["Start"], null);
                    point.transform.position = fromPos;
                }
                IxmeZa.DOTweenEx.AppendCallbackFix(seq, delegate
                {
                    BaseProjectile projectile = ProjectileFactory.CreateProjectile(ProjectileType.Beam, prefab["Beam"].Prefab, presData);
                    projectile.Fire(fromPos, transform.position, delegate
                    {
                        CharacterPlayDamaged(to.Character, trigger.HitData, prefab["HitEffect"]);
                    });
                });
                IxmeZa.DOTweenEx.AppendIntervalFix(seq, timing["EachTargetDelay"]);
            }
            // Hands the sequence to Presentation.Holder.
            Presentation.Holder.Add(seq);
        }

        /// <summary>
        /// The source floats up after the Start prefab, fires missiles at each target through
        /// SequenceEachSlot, and floats back down. Each SequenceEachSlot call receives
        /// FloatingDuration + IdleTime and the target index l.
        /// </summary>
        public override void Loudin(MissileToCharacterMessage msg)
        {
            Dictionary<string, float> timing = msg.Trigger.Timing;
            Dictionary<string, Ease> easing = msg.Trigger.Easing;
            Dictionary<string, TriggerPrefab> prefab = msg.Prefab.Prefab;
            ProjectileBaseData presData = msg.Trigger.ProjectileBaseData;
            RectTransform fromBillboard = msg.From.Character.BillboardTransform;
            CharacterHitData hitData = msg.Trigger.HitData;
            PlayTriggerPrefab(msg, prefab["Start"], delegate
            {
                fromCharacter.BounceUp(timing["FloatingDuration"], timing["FloatingDistance"], easing["FloatingEase"]);
            });
            for (int l = 0; l < msg.Targets.Count; l++)
            {
                Slot to = msg.Targets[l];
                Sequence sequence = null;
                // The inner loop runs 9 times but reassigns sequence on each pass. Only the last
                // sequence created for the last target gets the return bounce below.
                for (int k = 0; k < 9; k++)
                {
                    // Chooses the launch side from the target index: l % 3 gives 0, 1, 2, 0, ...
                    // and its parity picks left, right, left. For example, l = 4 gives 1 and
                    // therefore the RightPivot.
                    int missileCount = l % 3;
                    Vector3 targetPosition = to.Character.CharacterCenterTransform.position;
                    // Computed from the whole target list, so the value is the same on every pass.
                    // Each impact vibrates only when the scale reaches 14.
                    bool isVibrate = GetTargetPositionScale(msg.Targets) >= 14f;
                    var character = to.Character;
                    sequence = IxmeZa.DOTweenEx.SequenceEachSlot(msg, delegate
                    {
                        // Only a card with this exact name launches from the Left and Right
                        // pivots. Every other card uses the branch below.
                        if (msg.From.Character.Card.Name == "WarMachineJamesRhodes")
                        {
                            BaseProjectile projectile = ProjectileFactory.CreateProjectile(ProjectileType.Missile, prefab["Missile"].Prefab, presData);
                            Vector3 fromPos = fromBillboard.transform.position;
                            if (missileCount % 2 == 0) fromPos = GetPivotPositionAt(fromCharacter.BillboardTransform, prefab["LeftPivot"]);
                            if (missileCount % 2 == 1) fromPos = GetPivotPositionAt(fromCharacter.BillboardTransform, prefab["RightPivot"]);
                            projectile.Fire(fromPos, targetPosition, delegate
                            {
                                PlayTriggerPrefab(to, prefab["HitEffect"], null);
                                PlayTriggerPrefab(to, prefab["Distortion"], null);
                                CharacterPlayDamaged(character, hitData);
                                if (isVibrate == true)
                                {
                                    LobbyManager.Vibrate(0.5f);
                                }
                            });
                        }
                        else
                        {
                            BaseProjectile projectile2 = ProjectileFactory.CreateProjectile(ProjectileType.Missile, prefab["Missile"].Prefab, presData);
                            // In this branch the missile is parented to the source billboard and
                            // fired from the billboard's position, not from a pivot.
                            projectile2.Transform.SetParent(fromBillboard);
                            projectile2.Fire(fromBillboard.position, targetPosition, delegate
                            {
                                PlayTriggerPrefab(to, prefab["HitEffect"], null);
                                PlayTriggerPrefab(to, prefab["Distortion"], null);
                                CharacterPlayDamaged(character, hitData);
                                if (isVibrate == true)
                                {
                                    LobbyManager.Vibrate(0.5f);
                                }
                            });
                        }
                    }, timing["FloatingDuration"] + timing["IdleTime"], l);
                }
                // The return float is attached only to the sequence last returned for the final
                // target. It uses the negated FloatingDistance so it reverses the initial
                // BounceUp.
                if (l == msg.Targets.Count - 1)
                IxmeZa.DOTweenEx.AppendCallbackFix(sequence, delegate
                {
                    fromCharacter.BounceUp(timing["ReturnDuration"], -timing["FloatingDistance"], easing["ReturnEase"]);
                });
            }
        }

        /// <summary>
        /// Plays the aim and shot effects on the acting slot, then damages every target at once
        /// with no projectile or delay.
        /// </summary>
        public override void Loudin(HeliCarrierStrikeTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Prefab.Prefab;
            Slot centerTarget = msg.From;
            PlayTriggerPrefab(centerTarget, prefab["AimEffect"], null);
            PlayTriggerPrefab(centerTarget, prefab["ShotEffect"], null);
            foreach (Slot to in msg.Targets)
            {
                CharacterPlayDamaged(to.Character, msg.Trigger.HitData);
            }
        }

        /// <summary>
        /// A car effect is played on the first target, and after MoveToTargetDuration it is removed
        /// and an explosion plays where that target stood. At the same delay, every target takes a
        /// hit. An empty Targets list throws on index 0.
        /// </summary>
        public override void Loudin(Excalibur_Mystic_Trigger_Message msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Prefab.Prefab;
            Dictionary<string, float> timing = msg.Trigger.Timing;
            Slot firstTarget = msg.Targets[0];
            // Captured now, so the explosion happens at the original position even if the
            // character moves during the delay.
            Vector3 firstTargetPos = firstTarget.Character.CharacterCenterTransform.position;
            CharacterHitData hitData = msg.Trigger.HitData;
            GameObject carObject = PlayTriggerPrefab(firstTarget, prefab["CarEffect"], null);
            IxmeZa.DOTweenEx.SequenceLess(timing["MoveToTargetDuration"], delegate
            {
                GameObject.Destroy(carObject);
            });
            IxmeZa.DOTweenEx.SequenceLess(timing["MoveToTargetDuration"], delegate
            {
                EffectFactory.Explosion(firstTargetPos, Quaternion.identity);
            });
            // Count 1 with MoveToTargetDuration as the interval, so this damage lands once, at the
            // same delay as the explosion.
            InvokeEx.CoroutineLoop(delegate
            {
                CharacterPlayDamaged(firstTarget.Character, hitData);
                PlayTriggerPrefab(firstTarget, prefab["Hit"], null);
            }, 1, timing["MoveToTargetDuration"], null);
            // The first target is in this list too, so it also receives CharacterPlayDamaged here,
            // in addition to the CoroutineLoop callback above.
            foreach (Slot target in msg.Targets)
            {
                Slot to = target;
                var toCharacter = to.Character;
                IxmeZa.DOTweenEx.SequenceLess(timing["MoveToTargetDuration"], delegate
                {
                    PlayTriggerPrefab(to, prefab["CarHit"], null);
                    PlayTriggerPrefab(to, prefab["Hit"], null);
                    CharacterPlayDamaged(toCharacter, hitData);
                });
            }
        }

        /// <summary>
        /// One sequence: the first target is hit at once by two crossed slashes, then a slash wave
        /// is aimed at each target in turn after EachTargetDelay. Wave directions alternate.
        /// </summary>
        public override void Loudin(BaronsStrikeTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Prefab.Prefab;
            Dictionary<string, float> timing = msg.Trigger.Timing;
            List<Slot> targets = msg.Targets;
            Slot firstTarget = targets[0];
            Sequence seq = DOTween.Sequence();
            IxmeZa.DOTweenEx.AppendCallbackFix(seq, delegate
            {
                CharacterPlayDamaged(firstTarget.Character, msg.Trigger.HitData);
                EffectTool.PlayOnce(prefab["Slash1"].Prefab, firstTarget.Character.BillboardTransform, true, null, null, false);
                GameObject secondSlash = EffectTool.PlayOnce(prefab["Slash2"].Prefab, firstTarget.Character.BillboardTransform, true, null, null, false);
                // Turns the second slash 180 degrees around Y so the two slashes face opposite
                // ways.
                secondSlash.transform.localEulerAngles = Vector3ExtMethod.OverrideY(secondSlash.transform.localEulerAngles, 180f);
            });
            bool isLeft = false;
            foreach (Slot target in targets)
            {
                Slot slot = target;
                // Copied because isLeft flips after the callback is queued. Without the copy,
                // every callback would see the final value.
                bool isLeftInternal = isLeft;
                IxmeZa.DOTweenEx.AppendIntervalFix(seq, timing["EachTargetDelay"]);
                IxmeZa.DOTweenEx.AppendCallbackFix(seq, delegate
                {
                    GameObject gameObject = EffectTool.PlayOnce(prefab["SlashWave"].Prefab, fromCharacter.BillboardTransform, true, null, null, false);
                    // The sign of the X scale mirrors the wave. For targets A, B and C the scales
                    // are +27, -27 and +27, at d, 2d and 3d where d is EachTargetDelay.
                    gameObject.transform.localScale = Vector3ExtMethod.OverrideX(gameObject.transform.localScale, isLeftInternal ? (-27f) : 27f);
                    CharacterPlayDamaged(slot.Character, msg.Trigger.HitData);
                    PlayTriggerPrefab(slot, prefab["SlashWave"], null);
                });
                isLeft = !isLeft;
            }
        }
    }
}
