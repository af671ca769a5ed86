/*
 * Plays the visual side of several battle triggers for the partial TriggerShotModule. Each method
 * takes a trigger message, sometimes a slot or character, and lookup tables of prefabs and timings
 * keyed by string or enum. It then spawns effects through PlayTriggerPrefab or
 * EffectTool.PlayOnce, toggles figure visibility, drives animators and reports hits through
 * CharacterPlayDamaged. Several effects are scheduled with DOTween sequences, tweens or delayed
 * calls, so part of the work runs after the method returns. Prefab and timing lookups use the
 * dictionary indexer, so a missing key throws KeyNotFoundException unless a ContainsKey check
 * guards it.
 */
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Renderer = UnityEngine.Renderer;

namespace ZenviRen.DuelScene
{
    internal partial class TriggerShotModule : TriggerShotModuleBase
    {
        #region Black Panther Secret
        /// <summary>
        /// Calls SetActiveTimelineObject(false) and then Play on the figure's timeline helper; when
        /// the figure has no helper, the trigger does nothing.
        /// </summary>
        void TriggerBlackPantherSecret(BlackPantherModernTriggerMessage msg_)
        {
            var helper = msg_.Character.Figure.TimelineHelper;
            if (helper != null)
            {
                helper.SetActiveTimelineObject(false);
                helper.Play();
            }
        }
        #endregion Black Pantner Secret

        #region Night Mare
        /// <summary>
        /// Hides every target figure; PlayNightmareToLightWorld below makes the same kind of target
        /// list visible again.
        /// </summary>
        void PlayNightmareToDarkWorld(Slot slot, NightmareToDarkWorldTriggerMessage msg)
        {            
            foreach (var character in msg.Targets)
            {
                character.Figure.SetVisible(false);
            }
        }

        void PlayNightmareToLightWorld(Slot slot, NightmareToLightWorldTriggerMessage msg)
        {            
            foreach (var character in msg.Targets)
            {
                character.Figure.SetVisible(true);
            }
        }

        /// <summary>
        /// Fires a shadow shot from the dark-world source to the light-world target, drawn on the
        /// front canvas, and then plays the target's damage reaction.
        /// </summary>
        void PlayNightmareSetLeaderHpHalf(Slot slot, Dictionary<string, TriggerPrefab> prefab, NightmareSetLeaderHpHalfTriggerMessage msg)
        {
            var startPos = msg.From.FigureUI.EffectPosition.position;
            var endPos = msg.Target.FigureUI.EffectPosition.position;

            // The source is measured against the dark world's BackgroundCenter and the target
            // against the light world's; Transform.Find returns null for a missing child, and
            // reading position would then throw.
            var targetCenter = this.LightWorldRoot.Find("BackgroundCenter").position;
            var fromCenter = this.DarkWorldRoot.Find("BackgroundCenter").position;

            // Keeps only the X and Y offset from the given center and adds it to the canvas
            // position, so Z comes from the canvas alone; target (3,2,7) with center (1,1,0) and
            // canvas at (0,0,5) gives (2,1,5).
            Func<Vector3, Vector3, Vector3> ToEffectPosition = (target, center) =>
            {
                var xOffset = target.x - center.x;
                var yOffset = target.y - center.y;

                return this.FrontLayerCanvas.transform.position + (new Vector3(xOffset, yOffset));
            };

            startPos = ToEffectPosition(startPos, fromCenter);
            endPos = ToEffectPosition(endPos, targetCenter);

            //　플레어
            var lensFlare = PlayTriggerPrefab(msg.From, prefab["LensFlare"]);
            lensFlare.transform.position = startPos;

            // 그림자 시작
            var shadow = PlayTriggerPrefab(msg.From, prefab["Start"]);
            shadow.transform.position = startPos;

            // 그림자 발사
            var shotEffect = PlayTriggerPrefab(msg.From, prefab["Shoot"]);
            shotEffect.transform.position = startPos;
            // EffectLengthHelper gets both converted points before the shot is reparented and
            // rotated.
            EffectLengthHelper.Process(shotEffect, startPos, endPos);
            shotEffect.transform.SetParent(this.Root);
            // LookAt aims the shot at endPos, then OverrideX replaces its X angle with 90 degrees
            // and keeps the other two.
            shotEffect.transform.LookAt(endPos);
            shotEffect.transform.localEulerAngles = shotEffect.transform.localEulerAngles.OverrideX(90f);

            // 그림자 타격
            PlayTriggerPrefab(msg.Target, prefab["HitStart"]);

            //　스파크
            var spark = PlayTriggerPrefab(msg.From, prefab["Spark"]);
            spark.transform.position = startPos;
            PlayTriggerPrefab(msg.Target, prefab["Spark"]);

            // 타격
            PlayTriggerPrefab(msg.Target, prefab["Hit"]);

            // The damage reaction starts right away, in the same call as all the hit prefabs, not
            // after them.
            msg.Target.PlayDamaged(string.Empty, false, false);
        }
        #endregion

        #region Dissolve
        /// <summary>
        /// Copying the material means the tween changes only this image and not every image that
        /// shares the asset.
        /// </summary>
        void PlayDisappearDissolve(Slot slot, Character character, Material material, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing)
        {
            var image = character.Figure.Image;
            image.material = new Material(material);
            image.material.SetFloat("_Slide", 1.1f);
            // The starting value of 1.1 matches the one set on the line before, so the first frame
            // does not jump before the tween takes over.
            DOTweenEx.ToFloat(1.1f, -0.1f, timing["DisappearDuration"], t => image.material.SetFloat("_Slide", t));
            // After ParticleDelay, the particle is spawned at the slot, its scale is reset to one
            // and it is moved under Root.
            DOVirtualEx.DelayedCallFix(timing["ParticleDelay"], () =>
            {
                var particle = this.PlayTriggerPrefab(slot, prefab["Particle"]);
                particle.transform.localScale = Vector3.one;
                particle.transform.SetParent(this.Root);
            }, false);
        }
        #endregion

        #region BlackPantherManWithoutFear

        /// <summary>
        /// Both visibility handlers act on slot.Figure and ignore the message contents.
        /// </summary>
        void PlayBlackPantherManWithoutFearVisible(Slot slot, BlackPantherManWithoutFearVisibleTriggerMessage msg)
        {
            slot.Figure.SetVisible(true);
        }

        void PlayBlackPantherManWithoutFearInvisible(Slot slot, BlackPantherManWithoutFearInvisibleTriggerMessage msg)
        {
            slot.Figure.SetVisible(false);
        }

        void PlayBlackPantherManWitouthFearAttack(BlackPantherManWithoutFearTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing)
        {
            var start = PlayTriggerPrefab(msg.From, prefab["Start"]);
            
            var attack = PlayTriggerPrefab(msg.From, prefab["Attack"]);
            // ShakeVibrato is stored as a float and cast to int, so a value such as 10.7 becomes
            // 10.
            msg.From.Character.Figure.RequestShake(timing["ShakeDuration"], timing["ShakeStrength"], (int)timing["ShakeVibrato"]);

            // Each target gets two hit prefabs and its own damage call in the same pass.
            foreach (var slot in msg.Targets)
            {
                PlayTriggerPrefab(slot, prefab["Hit1"]);
                PlayTriggerPrefab(slot, prefab["Hit2"]);
                CharacterPlayDamaged(slot.Character, msg.Trigger.HitData);
            }
        }
        #endregion

        #region BlackPantherManWithoutFear LeaderSkill

        void PlayBlackPantherMWFLeaderSkill(Slot slot, BlackPantherMWFLeaderSkillTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing)
        {
            var start = PlayTriggerPrefab(msg.Leader, prefab["Start"]);
            
            // The slash plays on the front canvas itself and is not tied to any slot.
            var slash = EffectTool.PlayOnce(prefab["Slash"].Prefab, this.FrontLayerCanvas.transform);

            // Damage is applied to all targets at once, before any of the delayed hit effects
            // appear.
            foreach (var target in msg.Targets)
            {
                CharacterPlayDamaged(target.Character, msg.Trigger.HitData);
            }

            var seq = DOTween.Sequence();
            // The float HitCount is compared with an int counter, so HitCount 3 gives three rounds
            // and 2.5 also gives three; each round is a callback that plays Hit on every target,
            // followed by a HitDelay gap.
            for (int i = 0; i < timing["HitCount"]; ++i)
            {
                // The callback captures msg and prefab but not i, so every round does the same
                // work.
                seq.AppendCallbackFix(() => {

                    foreach (var target in msg.Targets)
                    {
                        this.PlayTriggerPrefab(target, prefab["Hit"]);
                    }
                });
                seq.AppendInterval(timing["HitDelay"]);
            }
        }
        #endregion

        #region SimpleFire
        /// <summary>
        /// Only the Bullet projectile shape is handled; any other shape leaves this trigger with no
        /// visuals and no damage.
        /// </summary>
        void PlaySimpleFire(Character ch, SimpleFireTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            var presData = msg.Trigger.Projectile;
            var fromBillboard = msg.From.Figure.RangeTransform;
            if (presData.Shape == ProjectileShape.Bullet)
            {
                Transform fromTransform = ch.CharacterCenterTransform;

                var projectile = ProjectileFactory.CreateProjectile(ProjectileType.Firearm, null, presData);
                projectile.Transform.SetParent(fromBillboard);
                // The projectile is parented to the shooter's RangeTransform and fired from there
                // toward ch's center; damage and the optional Hit prefab happen in the callback
                // passed to Fire, not at once.
                projectile.Fire(fromBillboard.position, fromTransform.position, () => {

                    this.CharacterPlayDamaged(ch, msg.Trigger.HitData);

                    if (prefab.ContainsKey("Hit"))
                    {
                        this.PlayTriggerPrefab(ch, prefab["Hit"]);
                    }
                });
            }
        }
        #endregion

        #region KineticEnergy
        /// <summary>
        /// The animator is turned on only for this trigger and turned off again one second later,
        /// which cuts off any animation longer than that.
        /// </summary>
        void PlayKineticEnergyStart(KineticEnergyStartTriggerMessage msg)
        {
            var animator = msg.Character.Figure.Animator;
            animator.enabled = true;
            animator.SetTrigger("KineticBustAnimation");

            DOVirtualEx.DelayedCallFix(1f, () => animator.enabled = false);
        }

        void PlayKineticEnergyHide(KineticEnergyHideTriggerMessage msg)
        {

        }

        void PlayKineticEnergyEnd(KineticEnergyEndTriggerMessage msg)
        {
        }

        void PlayKineticEnergy(Character ch, KineticEnergyTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            // Characters whose Tid is in this list and who lack keyword 6 play KineticShoot; all
            // others play KineticAnimation.
            int[] defenseTvs = new int[] { 1601, 1602, 1603, 1711, 1709, 1701 };
            bool isDefense = defenseTvs.Contains(ch.Tid) && !ch.HasKeyword(6);

            var animator = ch.Figure.Animator;
            animator.enabled = true;
            animator.SetTrigger(isDefense ? "KineticShoot" : "KineticAnimation");

            DOVirtualEx.DelayedCallFix(1f, () => animator.enabled = false);

            foreach (var target in msg.Targets)
            {
                // Each target is damaged with the Hit prefab passed along to CharacterPlayDamaged.
                CharacterPlayDamaged(target.Character, msg.Trigger.HitData, prefab["Hit"]);
            }
        }
        #endregion KineticEnergy

        #region SimpleMelee
        /// <summary>
        /// Damage is reported first. With a character, Hit plays on its billboard, turned 180
        /// degrees on Y when ReverseEffect is set, and Hit2 is added if present. Without a
        /// character, Hit plays on the target slot's transform and the numbered hit effects follow.
        /// </summary>
        void PlaySimpleSlash(Character character, SimpleSlashTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            var hitData = msg.Trigger.HitData;
            this.CharacterPlayDamaged(character, hitData);
                        
            if (character != null)
            {
                var effect = EffectTool.PlayOnce(prefab["Hit"].Prefab, character.BillboardTransform);
                var rt = effect.transform.localEulerAngles;
                effect.transform.localEulerAngles = rt.OverrideY(msg.ReverseEffect ? 180f : 0f);

                if(prefab.ContainsKey("Hit2"))
                {
                    var effect2 = EffectTool.PlayOnce(prefab["Hit2"].Prefab, character.BillboardTransform);
                }
            }
            else
            {
                var effect = EffectTool.PlayOnce(prefab["Hit"].Prefab, msg.Target.transform);
                var rt = effect.transform.localEulerAngles;
                effect.transform.localEulerAngles = rt.OverrideY(msg.ReverseEffect ? 180f : 0f);
            }

            // For count N this plays HitEffect and then HitEffect2 up to HitEffectN, skipping any
            // key that is absent; with 4 it tries HitEffect, HitEffect2, HitEffect3 and
            // HitEffect4.
            Action<int, Slot, Dictionary<string, TriggerPrefab>> PlayMultiHitEffect = (count, target, dic) => 
            {
                var baseKey = "HitEffect";
                if (dic.ContainsKey(baseKey))
                {
                    this.PlayTriggerPrefab(target, dic[baseKey]);
                }
                if(count > 1)
                {
                    for (int i = 2; i <= count; ++i)
                    {
                        if (dic.ContainsKey(baseKey + i.ToString()))
                        {
                            this.PlayTriggerPrefab(target, dic[baseKey + i.ToString()]);
                        }
                    }
                }
            };

            if (character == null)
            {
                PlayMultiHitEffect(4, msg.Target, prefab);
            }
        }

        /// <summary>
        /// With a character, this passes HitEffect to CharacterPlayDamaged and plays HitEffect2 on
        /// the target slot if present. Without a character, it plays up to four numbered hit
        /// effects on msg.Target.
        /// </summary>
        void PlaySimpleMeleeAttack(Character character, SimpleMeleeAttackTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            var hitData = msg.Trigger.HitData;

            this.CharacterPlayDamaged(character, hitData);

            Action<int, Slot, Dictionary<string, TriggerPrefab>> PlayMultiHitEffect = (count, target, dic) =>
            {
                var baseKey = "HitEffect";
                if (dic.ContainsKey(baseKey))
                {
                    this.PlayTriggerPrefab(target, dic[baseKey]);
                }
                if (count > 1)
                {
                    for (int j = 2; j <= count; ++j)
                    {
                        if (dic.ContainsKey(baseKey + j.ToString()))
                        {
                            this.PlayTriggerPrefab(target, dic[baseKey + j.ToString()]);
                        }
                    }
                }
            };

            if (character != null)
            {
                // Unlike HitEffect2, HitEffect is read without a check, so it must exist whenever
                // a character is given.
                this.CharacterPlayDamaged(character, hitData, prefab["HitEffect"]);
                if (prefab.ContainsKey("HitEffect2"))
                {
                    this.PlayTriggerPrefab(msg.Target, prefab["HitEffect2"]);
                }
            }
            else
            {
                PlayMultiHitEffect(4, msg.Target, prefab);
            }
        }
        #endregion

        #region DarkElf
        void PlayDarkElfSorcererAssembleStart(DarkElfSorcererTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing)
        {
            // Only the Start prefab is played, on the source character.
            PlayTriggerPrefab(msg.From.Character, prefab["Start"]);

        }
        #endregion DarkElf

        #region BlackPanther
        void PlayBlackPantherModernHit(BlackPantherModernTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            foreach (var target in msg.Targets)
            {
                // Every target is damaged with the Hit prefab; msg.Trigger.HitData is shared
                // across all of them.
                CharacterPlayDamaged(target.Character, msg.Trigger.HitData, prefab["Hit"]);
            }
        }
        #endregion

        void StartBlackPantherPassive(Character character)
        {
            // The start prefab comes from the character's own figure trigger table and plays on
            // the slot of the character's player.
            var prefab = character.Figure.Trigger.Prefab[BlackPantherPresentationPassiveTriggerType.start];
            this.PlayTriggerPrefab(character.Player.Slot, prefab);
        }

        /// <summary>
        /// Reports damage on msg.Target and then plays the hit1 prefab on the given slot, which may
        /// be a different object from the target.
        /// </summary>
        void PlayBlackPantherDamage(Slot slot, BlackPantherAnimationTriggerMessage msg, Dictionary<PresentationDamageTriggerType, TriggerPrefab> prefab)
        {
            this.CharacterPlayDamaged(msg.Target, msg.Trigger.HitData);
            this.PlayTriggerPrefab(slot, prefab[PresentationDamageTriggerType.hit1]);
        }
    }
}
