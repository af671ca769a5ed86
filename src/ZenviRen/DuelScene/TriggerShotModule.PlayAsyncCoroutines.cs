/*
 * Plays the visual side of several trigger abilities, one `PlayAsync` overload per trigger message
 * type. Each overload looks up named prefabs, timings or easings from the trigger's data, then
 * fires projectiles, stretched beams, tweens and hit effects on the source and target slots. Most
 * overloads start everything in one frame and end with `yield break`, so callers waiting on the
 * coroutine resume at once while the effects keep running. Some overloads read module-level state
 * such as `fromCharacter`, `toSlot`, `targets` and `characters` rather than the message.
 */
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    partial class TriggerShotModule : TriggerShotModuleBase
    {
        /// <summary>
        /// 艾许(法师)-吸取追踪能量弹
        /// </summary>
        public override IEnumerator PlayAsync(EnchantressAmoraTriggerMessage msg)
        {
            // The dictionary indexer throws `KeyNotFoundException` if the trigger data lacks a key
            // used below, such as "HandPivot", "Projectile" or "CardEffect".
            Dictionary<string, TriggerPrefab> prefab = ClientBaseToolMV.DataAssist.GetTriggerPrefabs(msg.Trigger.Prefabs);

            //球体出现
            Vector3 handPos = Root.TransformPoint(prefab["HandPivot"].Prefab.transform.localPosition);

            Transform oppHand = Opponent.Character.HandTransform;
            bool isFromMyPlayer = msg.From.IsMyPlayer;

            //飞行前往目标卡牌
            foreach (var target in msg.TargetCards)
            {
                // Each target card gets its own projectile, and all of them start at the same hand
                // pivot position.
                OnScreenProjectile projectile = (OnScreenProjectile)ProjectileFactory.CreateProjectile(
                    ProjectileType.OnScreen,
                    prefab["Projectile"].Prefab,
                    null);
                ProcessColorVariation(projectile.GameObject, prefab["Projectile"]);
                hud.FireOnScreenProjectile(projectile, handPos, target.position);
            }

            //己方玩家才有，飞行前往对手
            if (isFromMyPlayer)
            {
                // Only the local player's trigger adds this extra projectile, which flies to the
                // opponent's hand.
                OnScreenProjectile projectile = (OnScreenProjectile)ProjectileFactory.CreateProjectile(
                    ProjectileType.OnScreen,
                    prefab["Projectile"].Prefab,
                    null);
                ProcessColorVariation(projectile.GameObject, prefab["Projectile"]);
                hud.FireOnScreenProjectile(projectile, handPos, oppHand.position);
            }

            //播放卡牌特效
            foreach (var target in msg.TargetCards)
            {
                // Card effects start in the same frame as the projectiles, because nothing is
                // awaited between the loops.
                GameObject cardEffect = EffectTool.PlayOnce(prefab["CardEffect"].Prefab, target);
                ProcessColorVariation(cardEffect, prefab["CardEffect"]);
            }

            // The coroutine finishes on its first step, and the projectiles and effects play on
            // without it.
            yield break;
        }

        /// <summary>
        /// 汉克(枪手)-破防爆炸弹
        /// </summary>
        public override IEnumerator PlayAsync(DestroyerTriggerMessage msg)
        {
            // The same prefab dictionary is used for the eye pivots, "Start", "Shoot" and "Hit".
            Dictionary<string, TriggerPrefab> prefab = ClientBaseToolMV.DataAssist.GetTriggerPrefabs(msg.Trigger.Prefabs);

            //创建子弹，计算飞行时间
            Dictionary<string, float> timing = ClientBaseToolMV.DataAssist.GetTimings(msg.Trigger.Timing);

            //枪口球体出现，攻击者抬起手枪，蓄力		
            Vector3 leftEyePos = GetPivotPositionAt(fromCharacter.BillboardTransform, prefab["LeftEyePivot"]);
            // Both eye positions are read once, before any beam is fired, from the attacker's
            // billboard.
            Vector3 rightEyePos = GetPivotPositionAt(fromCharacter.BillboardTransform, prefab["RightEyePivot"]);
            PlayTriggerPrefab(msg.From, prefab["Start"]);

            // Lays a "Shoot" effect from `fromPos` toward `toTransform` and stretches its local Y
            // scale to cover the distance.
            void Shoot(Transform fromTransform, Transform toTransform, Vector3 fromPos, Vector3 toPos)
            {
                float lengthScale;
                {
                    Vector3 offset = toPos - fromPos;
                    float length = offset.magnitude;
                    Vector2 size = Slot.GetSize();
                    // Converts the distance into slot heights, then scales it by the configured
                    // factor. For example, 300 units over a slot height of 150 with a LengthScale
                    // of 0.5 gives 300/150*0.5 = 1.
                    lengthScale = length / size.y * timing["LengthScale"];

                }

                GameObject effect = EffectTool.PlayOnce(prefab["Shoot"].Prefab, fromTransform);

                // The position is set before reparenting, so the world position is kept when the
                // effect moves under `Root`.
                effect.transform.position = fromPos;
                effect.transform.SetParent(Root);
                // `LookAt` sets the heading, then the local X angle is forced to 90 so the beam's
                // long axis points along the shot.
                effect.transform.LookAt(toTransform);
                {
                    Vector3 euler = effect.transform.localEulerAngles;
                    effect.transform.localEulerAngles = euler.OverrideX(90);
                }
                effect.transform.localScale = Vector3.one.OverrideY(lengthScale);
            }

            //从上下两边发射攻击
            foreach (Slot target in msg.Targets)
            {
                // Two beams go to every target, one from each eye.
                Transform toTransform = target.Character.CharacterCenterTransform;
                Shoot(fromCharacter.BillboardTransform, toTransform, leftEyePos, toTransform.position);
                Shoot(fromCharacter.BillboardTransform, toTransform, rightEyePos, toTransform.position);

                //目标播放受击，只播放受击特效
                CharacterPlayDamaged(target.Character, msg.Trigger.HitData, prefab["Hit"]);
            }

            yield break;
        }

        /// <summary>
        /// 琴恩(骑士)-踩踏冲击
        /// </summary>
        public override IEnumerator PlayAsync(DevilDinosaurTriggerMessage msg)
        {
            //计算动画时序
            Dictionary<string, float> timing = ClientBaseToolMV.DataAssist.GetTimings(msg.Trigger.Timing);
            //计算动画曲线
            Dictionary<string, Ease> easing = ClientBaseToolMV.DataAssist.GetEasings(msg.Trigger.Easing);

            // The total bounce time is also used as the length of every shake and of the final
            // wait.
            float duration = timing["DownDuration"] + timing["UpDuration"];
            float strength = timing["Strength"];
            // The cast truncates the vibrato, so a configured 5.9 becomes 5.
            int vibrato = (int)timing["Vibrato"];

            CharacterHitData hitData = msg.Trigger.HitData;

            //跳起来摔下去，缩放，摇晃
            Sequence sequence = DOTween.Sequence();
            // The scale is captured before the sequence runs, so the landing step can return the
            // attacker to it.
            Vector3 initScale = fromCharacter.transform.localScale;
            // The sequence bounces and scales the attacker up, waits UpDuration, then bounces down
            // by the same distance while scaling back over UpDuration, waits DownDuration, and
            // shakes.
            sequence.AppendCallbackFix(() =>
            {
                fromCharacter.BounceUp(timing["UpDuration"], timing["UpDistance"], easing["UpEasing"]);
                fromCharacter.transform.DOScale(timing["Scale"], timing["UpDuration"]).SetEase(easing["UpEasing"]);
            });
            sequence.AppendIntervalFix(timing["UpDuration"]);
            sequence.AppendCallbackFix(() =>
            {
                fromCharacter.transform.DOScale(initScale, timing["UpDuration"]).SetEase(easing["DownEasing"]);
                fromCharacter.BounceUp(timing["DownDuration"], -timing["UpDistance"], easing["DownEasing"]);
            });
            sequence.AppendIntervalFix(timing["DownDuration"]);
            sequence.AppendCallbackFix(() =>
            {
                // The arguments are duration, strength, vibrato, randomness 90, no snapping, and
                // fade out.
                msg.From.transform.DOShakePosition(duration, strength, vibrato, 90, false, true);
                fromCharacter.transform.DOShakePosition(duration, strength, vibrato, 90, false, true);
            });

            //目标槽位震荡
            foreach (Slot target in msg.Targets)
            {
                // Target slots shake from the start, outside the sequence. With Up 0.2 and Down
                // 0.3, targets shake from 0 to 0.5 s, while the attacker shakes from 0.5 to 1.0 s.
                target.transform.DOShakePosition(duration, strength, vibrato, 90, false, true);
            }

            //目标受击震荡
            yield return new WaitForSeconds(timing["UpDuration"]);

            void PlayHitEffect()
            {
                foreach (Slot slot in msg.Targets)
                {
                    // `CharacterPlayDamaged` runs for every slot, and the null check below only
                    // guards the hit FX prefab.
                    CharacterPlayDamaged(slot.Character, hitData);
                    if (slot.Character != null)
                    {        //受击目标播放特效
                        EffectTool.PlayOnce("Prefabs/FX/Eff_Hit", slot.Character.BillboardTransform);
                    }
                }
            }
            PlayHitEffect();

            //返回震荡与攻击动画全部播放完成
            yield return new WaitForSeconds(duration);
            yield break;
        }

        /// <summary>
        /// 奥蒂-召唤
        /// </summary>
        public override IEnumerator PlayAsync(OdinTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefabs = ClientBaseToolMV.DataAssist.GetTriggerPrefabs(msg.Trigger.Prefabs);

            //奥蒂本体播放一个emo泡泡
            PlayTriggerPrefab(msg.From.Character, prefabs["Start"]);

            //横排光球
            foreach (Slot target in msg.Targets)
            {
                // Every "Slot" prefab starts before any "SlotFront" prefab, all within the same
                // frame.
                PlayTriggerPrefab(target, prefabs["Slot"]);
            }

            foreach (Slot target in msg.Targets)
            {
                PlayTriggerPrefab(target, prefabs["SlotFront"]);
            }
            yield break;
        }

        /// <summary>
        /// 玛莉嘉特-轻度解离
        /// </summary>
        public override IEnumerator PlayAsync(VoidMargretTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = ClientBaseToolMV.DataAssist.GetTriggerPrefabs(msg.Trigger.Prefabs);
            CharacterHitData hitData = msg.Trigger.HitData;

            // The warning and the area effect are placed on `toSlot`. The damage loop goes over
            // the `targets` field, not the message.
            string warningPrefabPath = "Prefabs/FX/Eff_AreaWarning";
            EffectTool.PlayOnce(warningPrefabPath, toSlot.transform);
            //播放受击特效，进入“保护模式”
            //对全部己方玩家槽位播放特效
            string prefabPath = "Prefabs/FX/Eff_VoidMargret";
            // The callback moves the spawned effect onto `toSlot`'s world position after it is
            // created under `CharacterLayer`.
            DirectorTool.PlayOnce(prefabPath, CharacterLayer, (GameObject obj) =>
            {
                obj.transform.position = toSlot.transform.position;

            }, null, true);

            //目标播放受击
            foreach (Slot target in targets)
            {
                // Damage is applied before the per-target "Hit" prefab on each slot.
                CharacterPlayDamaged(target.Character, hitData);
                PlayTriggerPrefab(target, prefab["Hit"]);
            }
            yield break;
        }

        /// <summary>
        /// 艾可蕾亚-轻度复苏
        /// </summary>
        public override IEnumerator PlayAsync(FirstAidTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = ClientBaseToolMV.DataAssist.GetTriggerPrefabs(msg.Trigger.Prefabs);

            foreach (var target in msg.Targets)
            {
                // The heal prefab plays on each target's character, with no start effect on the
                // healer.
                PlayTriggerPrefab(target.Character, prefab["HealEffect"]);
            }

            yield break;
        }

        /// <summary>
        /// 克蕾娅-轻度再生
        /// </summary>
        public override IEnumerator PlayAsync(CleaTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = ClientBaseToolMV.DataAssist.GetTriggerPrefabs(msg.Trigger.Prefabs);

            // The effect is parented to the caster's billboard, then moved to the world position
            // of the "Pivot" offset.
            void PlayStart()
            {
                RectTransform startTransform = msg.From.Character.BillboardTransform;
                Vector3 startPos = GetPivotPositionAt(startTransform, prefab["Pivot"]);
                GameObject obj = EffectTool.PlayOnce(prefab["Start"].Prefab, startTransform);

                obj.transform.position = startPos;
            }
            PlayStart();

            foreach (Slot target in msg.Targets)
            {
                // Heal effects start in the same frame as the start effect.
                PlayTriggerPrefab(target.Character, prefab["HealEffect"]);
            }
            yield break;
        }

        /// <summary>
        /// 玛娜-替死庇护
        /// </summary>
        public override IEnumerator PlayAsync(CombinedWillpowerTriggerMessage msg)
        {
            string characterEffectPath = "Prefabs/FX/Eff_CombinedWillpower";
            string uiEffectPath = "Prefabs/UI/Effect/Eff_CombinedWillpower";

            // Because the sequence runs by itself, the UI effects fire after this coroutine has
            // already returned.
            Sequence sequence_ = DOTween.Sequence();

            // `characters` is read when the callback runs, not when the sequence is built.
            void HandleCharacterEffect()
            {
                foreach (Character character in characters)
                {
                    EffectTool.PlayOnce(characterEffectPath, character.BillboardTransform);
                }
            }
            void HandleUIEffect()
            {
                foreach (Character character_ in characters)
                {
                    // The spawn callback puts each UI effect at the character's UI centre and
                    // resets its rotation and scale.
                    EffectTool.PlayOnce(uiEffectPath, character_.BillboardTransform, true, (GameObject ps) =>
                    {
                        ps.transform.position = character_.UICenterPosition;
                        ps.transform.localRotation = Quaternion.identity;
                        ps.transform.localScale = Vector3.one;
                    });
                }
            }

            // The order is character effects at once, a wait of `msg.Trigger.Duration`, then the
            // UI effects.
            sequence_.AppendCallbackFix(HandleCharacterEffect);
            sequence_.AppendIntervalFix(msg.Trigger.Duration);
            sequence_.AppendCallbackFix(HandleUIEffect);
            // The sequence is handed to `Holder` rather than waited on here.
            Holder.Add(sequence_);
            yield break;
        }
    }
}
