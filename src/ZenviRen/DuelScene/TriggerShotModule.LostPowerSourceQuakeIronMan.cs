/*
 * Plays the visual effects for several trigger messages in one partial of the trigger-shot module.
 * Each handler follows the same chain: trigger output, PrefabController, PrefabPackage, then its
 * EffectPrefabs dictionary, whose string keys pick the effects that PlayTriggerPrefab spawns on
 * the source or on each target. Where a spawned effect has a MainTextureTargetContainer, it is
 * given the target character's billboard image. OnIronManBlackGold does not play everything at
 * once: it passes actions to Chore.Execute with the shot-end or hit message handlers and reads its
 * shake settings from EffectTimings. ChangeSlotUseCount is a coroutine that keeps a running count
 * from messages and runs a removal callback when the count returns to zero.
 */
using Melvezo;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ZenviRen;
using ZenviRen.Data;
using ZenviRen.Presentation;
using DarkTonic.MasterAudio;

namespace ZenviRen.DuelScene
{
    internal partial class TriggerShotModule : TriggerShotModuleBase
    {
        #region LostPowerSource
        internal override void OnImmediateSlotBuffEvent(LostPowerSourceTriggerMessage_Buff msg)
        {
            // The keys read below ("Buff", "Buff2", "MyScan") must all be present in this
            // dictionary.
            var prefab = msg.Trigger.GetOutput(EffectTypeKind.None).GetComponent<ZenviRen.Presentation.PrefabController>().GetPackage<ZenviRen.Data.PrefabPackage>().EffectPrefabs;

            // Separate loops mean every target gets "Buff" before any target gets "Buff2", and the
            // scan effects come last.
            foreach (var target in msg.Targets)
            {
                PlayTriggerPrefab(target, prefab["Buff"]);
            }
            foreach (var target in msg.Targets)
            {
                PlayTriggerPrefab(target, prefab["Buff2"]);
            }
            foreach (var target in msg.Targets)
            {
                // Targets without a character are skipped only for the scan effect, since its
                // billboard image needs a character.
                if (target.Character == null) continue;
                GameObject instance = PlayTriggerPrefab(target, prefab["MyScan"]);
                MainTextureTargetContainer container = instance.GetComponent<MainTextureTargetContainer>();
                // The container is optional on the scan prefab; without it the scan plays with no
                // billboard image.
                if (container != null)
                {
                    container.ApplyBillboardImage(target.Character);
                }
            }
        }

        internal override void OnImmediateSlotBuffEvent(LostPowerSourceTriggerMessage_RemoveTrigger msg)
        {
            var prefab = msg.Trigger.GetOutput(EffectTypeKind.None).GetComponent<ZenviRen.Presentation.PrefabController>().GetPackage<ZenviRen.Data.PrefabPackage>().EffectPrefabs;

            foreach (var target in msg.Targets)
            {
                PlayTriggerPrefab(target, prefab["Buff"]);
            }
            foreach (var target in msg.Targets)
            {
                // Here the enemy scan replaces the "MyScan" used for the buff message, and there
                // is no "Buff2" pass.
                GameObject instance = PlayTriggerPrefab(target, prefab["EnemyScan"]);
                MainTextureTargetContainer container = instance.GetComponent<MainTextureTargetContainer>();
                if (container != null)
                {
                    container.ApplyBillboardImage(target.Character);
                }
            }
        }

        /// <summary>
        /// Adds each message's Change to a local count that starts at 0 and checks for zero only
        /// after adding. For example, changes +1, +1, -1, -1 reach zero on the fourth message,
        /// which calls removeSlotEffects and ends the coroutine. A first change of 0 ends it at
        /// once.
        /// </summary>
        IEnumerator ChangeSlotUseCount(Action removeSlotEffects)
        {
            int slotUseCount = 0;

            while (true)
            {
                var msg = Melvezo.WaitFor.Message<LostPowerSource_ChangeSlotUseCount>(null);
                yield return msg;

                slotUseCount += msg.Message.Change;

                if (slotUseCount == 0)
                {
                    removeSlotEffects();
                    yield break;
                }
            }
        }
        #endregion LostPowerSource

        #region QuakeAndLIghtiningTrigger
        internal override void OnQuakeTriggerMessage(QuakeTriggerMessage msg)
        {
            var prefab = msg.Trigger.GetOutput(EffectTypeKind.None).GetComponent<ZenviRen.Presentation.PrefabController>().GetPackage<ZenviRen.Data.PrefabPackage>().EffectPrefabs;

            var start = PlayTriggerPrefab(msg.From, prefab["Start"]);
            // Moves the start effect from where PlayTriggerPrefab put it to the "Pivot" point on
            // the source character.
            start.transform.position = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
         
            GameObject distort = null;
            foreach (var target in msg.Targets)
            {
                distort = PlayTriggerPrefab(target, prefab["Distortion"]);
                var container = distort.GetComponent<MainTextureTargetContainer>();
                if (container != null) container.ApplyBillboardImage(target.Character);
            }
        }
        #endregion QuakeAndLIghtiningTrigger

        #region SpiderWomanTrigger
        internal override void OnSpiderWomanTrigger(SpiderWomanTriggerMessage msg)
        {
            var prefab = msg.Trigger.GetOutput(EffectTypeKind.None).GetComponent<ZenviRen.Presentation.PrefabController>().GetPackage<ZenviRen.Data.PrefabPackage>().EffectPrefabs;

            var start = PlayTriggerPrefab(msg.From, prefab["Start"]);
            // The pivot position is kept because each web shot below starts from it.
            var pivotPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
            start.transform.position = pivotPos;

            Action<Vector3, Vector3> ShootWeb = (from, to) =>
            {
                GameObject shoot = null;

                // Web shots are spawned under Root with EffectTool.PlayOnce, not through
                // PlayTriggerPrefab.
                shoot = ZenviRen.CommonTools.EffectTool.PlayOnce(prefab["Shoot"].Prefab, Root, returnSelfOnComplete: true);
                shoot.transform.position = from;
                var distance = to - from;
                var owner = distance.magnitude;
                float prefabDefautlSize = 1.5f;
                // The shot is stretched along Y to cover the gap. For example, a distance of 6
                // with a slot height of 2 gives 6 / (1.5 × 2) = 2.
                float scale = owner / (prefabDefautlSize * Slot.GetSize().y);
                shoot.transform.localScale = shoot.transform.localScale.OverrideY(scale);
                shoot.transform.LookAt(to);
                // LookAt sets all three angles toward the target; only X is then forced to 90, and
                // the Y and Z angles from LookAt are kept.
                shoot.transform.localEulerAngles = shoot.transform.localEulerAngles.OverrideX(90f);
            };

            foreach(var target in msg.Targets)
            {
                Vector3 position = target.Character.CharacterCenterTransform.position;
                ShootWeb(pivotPos, position);
            }
            // Damage and hit effects start only after every web shot has been spawned, and debuffs
            // only after every hit.
            foreach (var target in msg.Targets)
            {
                CharacterPlayDamaged(target.Character, msg.Trigger.HitData);
                PlayTriggerPrefab(target, prefab["Hit"]);
            }
            foreach (var target in msg.Targets)
            {
                PlayTriggerPrefab(target, prefab["Debuff"]);
            }
        }
        #endregion SpiderWomanTrigger

        #region IronManBlackGoldTrigger
        internal override void OnIronManBlackGold(IronManBlackGoldTriggerMessage msg)
        {
            var prefab = msg.Trigger.GetOutput(EffectTypeKind.None).GetComponent<ZenviRen.Presentation.PrefabController>().GetPackage<ZenviRen.Data.PrefabPackage>().EffectPrefabs;
            // Same chain as the line above, read for the timing values used by the shake.
            var timing = msg.Trigger.GetOutput(EffectTypeKind.None).GetComponent<ZenviRen.Presentation.PrefabController>().GetPackage<ZenviRen.Data.PrefabPackage>().EffectTimings;

            #region Chamber
            foreach (var target in msg.Targets)
            {
                var character = target.Character;
                if (character == null) continue;
                int cardID = character.Card.CardId;
                var instance = PlayTriggerPrefab(target, prefab["Chamber"]);
                var helper = instance.GetComponent<PlayableDirectorHelper>();
                // Targets whose chamber instance has no PlayableDirectorHelper get no animation,
                // no shake and no ignore-shake request, but they still get the shield below.
                if (helper == null) continue;

               
                #region Play Animation
                Action playAnimation = () =>
                {
                    helper.SetActiveTimelineObject(false);
                    helper.Play();
                };

                #endregion

                #region Some Shake Works
                Action ShakeInScene = () =>
                {
                    // DOTween shake with the configured duration, strength and vibrato (cast to
                    // int), randomness 90 and no snapping.
                    helper.transform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], ((int)timing["ShakeVibrato"]), 90.0f, false);
                };
                #endregion

                #region Message Manage
                // The chamber animation is tied to the shot-end message, and the shake is tied to
                // the hit message for this card id.
                Chore.Execute(OnTriggerShotEndMessage, playAnimation);
                Chore.Execute(OnTriggerHitMessage, ShakeInScene, cardID);

                DynamicPresentationHandler.SetIgnoreDamageShakeRequest(cardID);
                #endregion


            }
            #endregion Chamber

            #region LensFlare
            // A single lens flare plays on the source and is then moved to its pivot point.
            var flare = PlayTriggerPrefab(msg.From, prefab["LensFlare"]);
            flare.transform.position = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
            #endregion LensFlare

            #region Shield
            foreach(var target in msg.Targets)
            {
                var character = target.Character;
                if(character != null)
                {
                    int cardID = character.Card.CardId;
                    // Each shield is tied to the hit message for its own card id, and the lambda
                    // captures this iteration's character.
                    Chore.Execute(OnTriggerHitMessage, () => { PlayTriggerPrefab(character, prefab["Shield"]); }, cardID);
                }
                
            }
            #endregion Shield
        }
        #endregion IronManBlackGoldTrigger
    }
}
