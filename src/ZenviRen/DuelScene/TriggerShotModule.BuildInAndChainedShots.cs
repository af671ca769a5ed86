/*
 * Presents trigger effects in a duel. Each handler casts the incoming Dormammu command with `as`
 * to its own message type, so a command of any other type leaves msg null. It then spawns effect
 * prefabs on target slots or characters, fires projectiles and plays damage reactions. Prefabs,
 * timings and easings are looked up by string key in the prefab, prefabs, timing and easing
 * tables. Damage often plays in tween or projectile completion callbacks, so it can land well
 * after the handler has returned.
 */
using UnityEngine;
using ZenviRen.Sound;
using ZenviRen.Presentation;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using Newtonsoft.Json;
using DG.Tweening;
using IxmeZa;
using Melvezo;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    partial class TriggerShotModule : TriggerShotModuleBase
    {
        #region BuildInTriggerShot
        ////////////////////
        //Build In Trigger//
        ////////////////////

        internal override void AsgardianHerbsTrigger(Dormammu cmdData)
        {
            var msg = cmdData as AsgardianHerbsTriggerMessage;

            // Plays one herbal effect, with sound, on the billboard of each character found on the
            // target slots.
            foreach(var character in GetCharacterFromTargetSlots(msg.Targets))
            {
                EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_AsgardHerbalMedicine", character.BillboardTransform, playSound: true);
            }
        }
        #endregion
        #region ChainedShot
        ///////////////////
        //Chained Trigger//
        ///////////////////

        #region DormammuTrigger
        internal override void DormammuTrigger(Dormammu cmdData)
        {
            var msg = cmdData as DormammuTriggerMessage;

            // This runs as two passes, so every slot gets its back-layer effect before any slot
            // gets its front one.
            foreach (var slot in msg.Targets)
            {
                var obj = PlayTriggerPrefab(slot, prefabs["SlotStart"]);
                // Sibling index 1 puts this effect just after the slot's first child, so later
                // siblings draw over it.
                obj.transform.SetSiblingIndex(1);
            }

            foreach (var slot in msg.Targets)
            {
                PlayTriggerPrefab(slot, prefabs["SlotFront"]);
            }
        }
        #endregion
        #region AncientOneTrigger
        internal override void AncientOneTrigger(Dormammu cmdData)
        {
            var msg = cmdData as AncientOneTriggerMessage;

            // The caster's animation starts first, at the speed multiplier carried in the message.
            CharacterPlayAnimation(msg.From.Character, msg.From.Animation, msg.From.AnimationSpeedMultiplier);

            var pivotPosition = GetPivotPositionAt(msg.From.Character.BillboardTransform, prefab["Pivot"]);
            // The spawned effect is moved to the pivot computed from the caster's billboard,
            // overriding wherever PlayTriggerPrefab placed it.
            PlayTriggerPrefab(msg.From, prefab["Start"]).transform.position = pivotPosition;
            return;
        }
        #endregion

        #endregion
        #region CommonlyShot
        #region FlamesOfTheFaltineTrigger


        /// <summary>
        /// FlameOfTheFaltineTrigger
        /// </summary>
        internal override void FlamesOfTheFaltineTrigger(Dormammu cmdData)
        {
            var msg = cmdData as FlamesOfTheFaltineTriggerMessage;
        }

        #endregion
        #region PunisherTrigger
        /// <summary>
        /// Punisher
        /// </summary>
        internal override void PunisherTrigger(Dormammu cmdData)
        {
            var msg = cmdData as PunisherTriggerMessage;
            var fromCharacter = msg.From.Character;

            // The sequence fires one shot per target, each followed by a delay, so shots are
            // staggered. For example, with three targets and EachTargetDelay 0.2, shots start at
            // 0, 0.2 and 0.4 seconds.
            var seq = DOTween.Sequence();
            foreach (var slot in msg.Targets)
            {
                seq.AppendCallbackFix(() =>
                {
                    // Transforms are read inside the callback, so the bullet uses where the
                    // characters are when the shot fires, not when the sequence was built.
                    var fromPiv = msg.From.Character.CharacterCenterTransform;
                    var toPiv = slot.Character.CharacterCenterTransform;
                    var toCharacter = slot.Character;

                    EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Punisher_MuzzleFlash", fromCharacter.BillboardTransform, playSound:true);
                    // The bullet comes from a pool; the completion callback below returns it.
                    var eff = EffectPrefabPool.Spawn("Prefabs/FX/Fx_Duel_Punisher_bullet");
                    eff.transform.position = fromPiv.position;
                    eff.transform.LookAt(toPiv);
                    SoundModule.PlayTagSound(eff);
                    // The bullet flies to the target centre over BulletDuration, using
                    // BulletEasing.
                    var dott = eff.transform.DOMove(toPiv.position, timing["BulletDuration"]).SetEase(easing["BulletEasing"]);
                    // On arrival the bullet is despawned, the hit effect plays and damage is
                    // shown, so the hit lines up with the bullet's landing.
                    dott.OnComplete(() =>
                    {
                        EffectPrefabPool.Despawn(eff, true);
                        EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Punisher_Hit", toCharacter.BillboardTransform, playSound: true);
                        CharacterPlayDamaged(toCharacter, msg.Trigger.HitData);
                    });
                });
                // A missing EachTargetDelay falls back to 0, which starts all shots back to back.
                seq.AppendIntervalFix(timing.GetOrDefault("EachTargetDelay", 0f));
            }
            
            
        }
        #endregion
        #region KickedOutTrigger
        /// <summary>
        /// KickedOutTrigger
        /// </summary>
        internal override void KickedOutTrigger(Dormammu cmdData)
        {
            var msg = cmdData as KickedOutTriggeMessage;
            
            foreach (var character in GetCharacterFromTargetSlots(msg.Targets))
            {
                // Each target character shows damage with the Hit prefab, plus a generic hit at
                // its centre.
                CharacterPlayDamaged(character, msg.Trigger.HitData, prefab["Hit"]);

                EffectFactory.SimpleHit(character.CharacterCenterTransform);
            }

            foreach (var slot in msg.Targets)
            {
                var director = DirectorTool.PlayOnce(prefab["SlotBreakStart"].Prefab, slot.transform, null, null, true);
                // This is moved to first sibling so it draws behind the slot's other children.
                director.transform.SetAsFirstSibling();
            }

            foreach (var slot in msg.Targets)
            {
                var obj = EffectTool.PlayOnce(prefab["SlotBreak"].Prefab, slot.transform);
                // This is also set as first sibling after the director, so it ends up at index 0
                // and pushes the director to index 1.
                obj.transform.SetAsFirstSibling();
            }
        }
        #endregion
        #region RaidandCaptureTrigger
        internal override void RaidandCaptureTrigger(Dormammu cmdData)
        {
            var msg = cmdData as RaidandCaptureTriggerMessage;

            // Empty slots are handled first: a hit effect is placed under Root at the slot's
            // position and rotation, then the slot's resources are destroyed using the
            // IsSpikeBroken flag.
            foreach (var target in msg.Targets)
            {
                if (target.Character == null)
                {
                    EffectTool.PlayOnce(prefab["HitEffect"].Prefab, Root, target.transform.position, target.transform.rotation);
                    target.DestroyResources(msg.IsSpikeBroken);
                }
            }

            // Occupied slots get damage plus two hit effects, placed under Root at the slot's pose
            // in the same way.
            foreach (var target in msg.Targets)
            {
                if (target.Character != null)
                {
                    CharacterPlayDamaged(target.Character, msg.Trigger.HitData);
                    EffectTool.PlayOnce(prefab["HitEffect2"].Prefab, Root, target.transform.position, target.transform.rotation);
                    EffectTool.PlayOnce(prefab["HitEffect3"].Prefab, Root, target.transform.position, target.transform.rotation);
                }
            }
        }
        #endregion
        #region SharpshootersArrowTrigger
        /// <summary>
        /// 궁수의 트리거 Effect
        /// </summary>
        internal override void SharpshootersArrowTrigger(Dormammu cmdData)
        {
            var msg = cmdData as SharpshootersArrowTriggerMessage;

            // One projectile data object is shared by every arrow fired in this call.
            ProjectileBaseData presData = new ZenviRen.Data.ProjectileBaseData();

            foreach (var slot in msg.Targets)
            {
                // Columns divisible by 3 (0, 3, 6…) start from the second point. For example,
                // column 3 gives (4.19, 1.7, -2.03), while column 1 keeps (-3.8, 2.67, -0.17).
                var startPosiion = new Vector3(-3.8f, 2.67f, -0.17f);
                if (slot.Column % 3 == 0)
                {
                    startPosiion = new Vector3(4.19f, 1.7f, -2.03f);
                }

                // slot.Character is read without a check, so every target slot is expected to hold
                // a character.
                var toPiv = slot.Character.CharacterCenterTransform;
                var toCharacter = slot.Character;

                var prefabPath = prefab["Arrow"].Prefab;
                var obj = ProjectileFactory.CreateProjectile(ProjectileType.Firearm, prefabPath, presData);
                // Damage with the HitEffect prefab is shown only when the arrow reaches the
                // target's centre.
                obj.Fire(startPosiion, toPiv.position, () =>
                {
                    CharacterPlayDamaged(toCharacter, msg.Trigger.HitData, prefab["HitEffect"]);
                });
            }
        }
        #endregion
        #region TargetLockedTrigger
        /// <summary>
        /// 타겟락온 트리거 Effect
        /// </summary>
        internal override void TargetLockedTrigger(Dormammu cmdData)
        {
            var msg = cmdData as TargetLockedTriggerMessage;

            foreach (var slot in msg.Targets)
            {
                // A cross mark is placed on every target before any arrow is fired.
                PlayTriggerPrefab(slot, prefab["Cross"]); 
            }

            ProjectileBaseData presData = new ProjectileBaseData();

            // The arrows follow the same column-based start point and arrival damage as
            // SharpshootersArrowTrigger.
            foreach (var slot in msg.Targets)
            {
                var startPosiion = new Vector3(-3.8f, 2.67f, -0.17f);
                if (slot.Column % 3 == 0)
                {
                    startPosiion = new Vector3(4.19f, 1.7f, -2.03f);
                }

                var toPiv = slot.Character.CharacterCenterTransform;
                var toCharacter = slot.Character;

                var prefabPath = prefab["Arrow"].Prefab;
                var obj = ProjectileFactory.CreateProjectile(ProjectileType.Firearm, prefabPath, presData);
                obj.Fire(startPosiion, toPiv.position, () =>
                {
                    CharacterPlayDamaged(toCharacter, msg.Trigger.HitData, prefab["HitEffect"]);
                });
            }
        }
        #endregion
        #region DoctorStrangeTrigger
        internal override void DoctorStrangeTrigger(Dormammu cmdData)
        {
            var msg = cmdData as DoctorStrangeTriggerMessage;
            // The start effect plays on the caster first.
            PlayTriggerPrefab(msg.From.Character, prefabs["StartEffect"]);

            GameObject obj = null;
            foreach (var target in msg.InTargets)
            {
                // obj is reused on each pass and only set to index 1 so it draws behind the later
                // front effect.
                obj = EffectTool.PlayOnce(prefabs["SlotStart"].Prefab, target.Back);
                obj.transform.SetSiblingIndex(1);
                PlayTriggerPrefab(target, prefabs["SlotStartFront"]);
            }

            // OutTargets pairs a slot (Key) with the resources it should receive (Value).
            foreach (var target in msg.OutTargets)
            {
                PlayTriggerPrefab(target.Key, prefabs["SlotMove"]);
                PlayTriggerPrefab(target.Key, prefabs["SlotMoveFront"]);
            }


            // Resources are assigned in a separate pass, only after move effects have started on
            // all out-slots.
            foreach (var target in msg.OutTargets)
            {
                target.Key.SetResources(target.Value);
            }
        }
        #endregion
        #endregion
    }
}
