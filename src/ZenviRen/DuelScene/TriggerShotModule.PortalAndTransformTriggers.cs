/*
 * Plays the visual side of duel trigger messages: each [Handler] method takes one message type and
 * turns it into effects at set times. Most handlers read two lookups from msg.Trigger.
 * TriggerTiming gives named delays and TriggerPrefab gives named prefab entries. Effects are
 * spawned through DirectorTool.PlayOnce, EffectPrefabPool.Spawn or PlayTriggerPrefab, and later
 * steps are scheduled with DOVirtualEx.DelayedCallFix or a DOTween sequence. The handlers share
 * only the module's scene anchors, such as Root, FrontLayerCanvas and FrontUILayer. Values
 * captured at handler time are used inside the delayed callbacks.
 */
using System;
using System.Collections.Generic;
using IxmeZa;
using Melvezo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    partial class TriggerShotModule : TriggerShotModuleBase
    {
        /// <summary>
        /// Plays the FadeOut prefab once under FrontUILayer, then gives it the sibling index that
        /// BattleLog has. If both share a parent, the effect is inserted just before BattleLog and
        /// so is drawn beneath it.
        /// </summary>
        [Handler]
        void OnHandle(SquirrelGirlFadeOutTriggerMessage msg)
        {
            var prefabs = msg.Trigger.TriggerPrefab;
            var battleLog = FrontLayerCanvas.transform.FindChildByName("BattleLog");
            var helper = DirectorTool.PlayOnce(prefabs["FadeOut"].Prefab, FrontUILayer);
            helper.transform.SetSiblingIndex(battleLog.GetSiblingIndex());
        }

        [Handler]
        void OnHandle(SpiderManWebShootTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var easing = msg.Trigger.TriggerEasing;
            var character = msg.From.Character;
            var prefabs = msg.Trigger.TriggerPrefab;
            // With no target supplied, the opponent hand pivot under Root is used, and it is
            // written back into the message.
            if(msg.TargetTransform == null) {
                msg.TargetTransform = Root.FindChildByName("OpponentPlayerHandPivot");
            }
            var web = EffectPrefabPool.Spawn(prefabs["WebLine"].Prefab, Root, null);
            // Spawned from the pool under Root and reset to Root's local origin, because a pooled
            // instance may keep an old position.
            web.transform.localPosition = Vector3.zero;
            // The web stays inactive until ShootStartTime and is placed at Root's origin before its
            // pivots are set.
            web.SetActive(false);
            var pivot = web.transform.FindChildByName("Pivot");
            var movePivot = web.transform.FindChildByName("MovePivot");
            // Both web pivots start on the same world point, taken from the character's billboard
            // and the "Pivot" prefab entry. The point is captured once here, so later callbacks
            // reuse it even if the character has moved.
            var position = GetPivotPositionAt(character.BillboardTransform, prefabs["Pivot"]);
            pivot.transform.position = position;
            movePivot.transform.position = position;
            Action<Transform, bool> setActiveChilds = (t, b) =>
            {
                foreach (Transform child in t)
                {
                    child.gameObject.SetActive(b);
                }
            };
            // Hides MovePivot's children now. The ShootStartTime callback re-enables them together
            // with the web root, so nothing shows before the shot begins.
            setActiveChilds(movePivot, false);
            DOVirtualEx.DelayedCallFix(timing["ShootStartTime"], () =>
            {
                web.SetActive(true);
                foreach (Transform child in movePivot)
                {
                    child.gameObject.SetActive(true);
                }
            });
            // At TailShootStartTime the tail pivot is snapped back to the captured start point.
            DOVirtualEx.DelayedCallFix(timing["TailShootStartTime"], () =>
            {
                pivot.transform.position = position;
            });
        }
        
        [Handler]
        void OnHandle(SpiderManBindCardTriggerMessage msg)
        {
            var prefabs = msg.Trigger.TriggerPrefab;
            // The Bind effect is parented to the bound card's transform.
            var helper = DirectorTool.PlayOnce(prefabs["Bind"].Prefab, msg.CardTransform);
            // Runs when the UI condition is removed: it hides the card object and stops the Bind
            // director, so the effect ends with the card.
            var action = new Action(() =>
            {
                msg.CardTransform.gameObject.SetActive(false);
                helper.Stop();
            });
            ConditionPresentation.PlayRemoveUiConditionAction(msg.SourceCardID, msg.TargetCardID);
            // The action is registered under the same source/target card ID pair that was just
            // passed to PlayRemoveUiConditionAction.
            ConditionPresentation.SetOnRemoveUiCondition(msg.SourceCardID, msg.TargetCardID, action);
        }

        [Handler]
        void OnHandle(TacticalRetrievalTriggerMessage_Remake msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            var easing = msg.Trigger.TriggerEasing;

            DOVirtualEx.DelayedCallFix(timing["DroneStartTime"], () =>
            {
                
            });
            DOVirtualEx.DelayedCallFix(timing["GetResourceStartTime"], () =>
            {
                
            });
            var helperList = new List<PlayableDirectorHelper>();
            var offset = new Vector3(-0.3f, -1, 0f);
            // Shuffle's return value is not used, so the call reorders msg.Targets itself. Any
            // later reader of this message sees the shuffled order.
            msg.Targets.Shuffle();
            DOVirtualEx.DelayedCallFix(timing["BoxDropStartTime"], () =>
            {
                
            });
            DOVirtualEx.DelayedCallFix(timing["SpeedlineStartTime"], () =>
            {
                
            });
            DOVirtualEx.DelayedCallFix(timing["BoxOpenStartTime"], () =>
            {
                
            });
        }

        [Handler]
        void OnHandle(HulkMeleeAttackStartTriggerMessage msg)
        {
            var character = msg.From.Character;
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {

            });
            DOVirtualEx.DelayedCallFix(timing["SpeedlineStartTime"], () =>
            {

            });
        }

        [Handler]
        void OnHandle(HulkMeleeAttackOnHitTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var target = msg.Target;
            var sourcePosition = msg.From.transform.position;
            var targetPosition = target.transform.position;

            // Picks the attack variant from the z difference between target and source. For
            // example, source z=1 and target z=3 gives 2 and "AttackC". A target at z=0 gives -1
            // and "AttackB". Equal z gives the plain "Attack".
            float direction = targetPosition.z - sourcePosition.z;
            TriggerPrefab tp;
            if (direction > 0)
            {
                tp = prefab["AttackC"];
            }
            else if (direction < 0)
            {
                tp = prefab["AttackB"];
            }
            else
            {
                tp = prefab["Attack"];
            }
            var go = PlayTriggerPrefab(msg.From, tp);
            // The rotation helper is optional. When present it aims the attack effect from the
            // source position toward the target position.
            var rotationHelper = go.GetComponent<EffectRotationHelper>();
            if (rotationHelper != null)
            {
                rotationHelper.Process(sourcePosition, targetPosition);
            }

            PlayTriggerPrefab(target, prefab["Hit"]);
            // The hit effect and the damage reaction both play at once, with no timing delay.
            CharacterPlayDamaged(target.Character, msg.Trigger.HitData);
        }

        [Handler]
        void OnHandle(CalamitousPortalDisappearTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefabs = msg.Trigger.TriggerPrefab;
            var mat = BundleResources.Load<Material>("Materials/Ch_slot_OpponentLeader_Spawn");

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {

            });
            DOVirtualEx.DelayedCallFix(timing["Disappear"], () =>
            {
                
            });
            // Fires 0.4 seconds ahead of DisappearEnd; for example, a DisappearEnd of 1.5 gives a
            // delay of 1.1.
            DOVirtualEx.DelayedCallFix(timing["DisappearEnd"] - 0.4f, () =>
            {

            });   
        }

        [Handler]
        void OnHandle(CalamitousPortalAppearEachTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefabs = msg.Trigger.TriggerPrefab;
            var character = msg.Target.Character;

            // Slots without a character are skipped before any material or transform is touched.
            if (character == null) { return; }
            // A new Material is built from the loaded asset, so setting "_Silde" to -0.1 changes
            // only this figure and not the shared asset.
            var mat = new Material(BundleResources.Load<Material>("Materials/Ch_slot_OpponentLeader_Spawn"));
            mat.SetFloat("_Silde", -0.1f);
            var image = character.FigureImageTransform.GetComponent<Image>();
            // The figure's current material and local scale are captured before being overwritten,
            // so both stay available for restoring later.
            var defaultMaterial = new Material(image.material);
            var originScale = character.FigureTransform.localScale;

            image.material = mat;
            // The figure starts at zero scale, lowered to local Y -0.35, with its idle animation
            // stopped. The Slot and SlotFront effects then play on the target slot.
            character.FigureTransform.localScale = Vector3.zero;
            character.FigureTransform.localPosition = character.FigureTransform.localPosition.OverrideY(-0.35f);
            character.Figure.StopIdleAnimation();

            PlayTriggerPrefab(msg.Target, prefabs["Slot"]);
            PlayTriggerPrefab(msg.Target, prefabs["SlotFront"]);

            DOVirtualEx.DelayedCallFix(timing["EachRecruitStartTime"], () =>
            {

            });
        }

        [Handler]
        void OnHandle(PhalanxVirusTriggerMessage_Remake msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {
                
            });
            DOVirtualEx.DelayedCallFix(timing["DamageStartTime"], () =>
            {

            });
            
        }

        [Handler]
        void OnHandle(BruceBannerTransformTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;
            var fromCharacter = msg.From.Character;

            DOVirtualEx.DelayedCallFix(timing["GetResourceStartTime"], () =>
            {
                
            });
            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {

            });
            DOVirtualEx.DelayedCallFix(timing["FirstShakeStartTime"], () =>
            {
                
            });
            DOVirtualEx.DelayedCallFix(timing["ShakeStartTime"], () =>
            {
                
            });
        }

        [Handler]
        void OnHandle(SurturLeaderSkillMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {

            });
            DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () =>
            {

            });
        }

        [Handler]
        void OnHandle(WinterSoldierBoomTriggerMessage_Remake msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {

            });

        }

        [Handler]
        void OnHandle(YmirLeaderSkillMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DOVirtualEx.DelayedCallFix(timing["YmirLeaderSkillEffectStartTime"], () =>
            {
                
            });
            DOVirtualEx.DelayedCallFix(timing["FreezeStartTime"], () =>
            {
                
            });
        }

        [Handler]
        void OnHandle(VisionMoveTriggerMessage msg)
        {
            // Returns unless there is an intermediate slot holding a character.
            if(msg.InterSlot == null || msg.InterSlot.Character == null) { return; }
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            var fromCharacter = msg.From.Character;
            var fromImage = fromCharacter.FigureImageTransform.GetComponent<Image>();
            // The figure's current material is kept in mat before the image's material is set to
            // null. Unity's Image then renders with its default UI material.
            var mat = fromImage.material;
            fromImage.material = null;

            DOVirtualEx.DelayedCallFix(timing["ScanStartTime"], () =>
            {
                
            });
            DOVirtualEx.DelayedCallFix(timing["ToZeroStartTime"], () =>
            {
                
            });
            DOVirtualEx.DelayedCallFix(timing["ToOneStartTime"], () =>
            {
                
            });
        }

        [Handler]
        void OnHandle(ShowPortalTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;
            var sequence = DOTween.Sequence();

            // The sequence first waits for the condition presentation plus
            // PortalDisappearStartTime. For example, 0.5 + 1.2 gives 1.7 seconds.
            sequence.AppendIntervalFix(msg.ConditionPresentationDuration + timing["PortalDisappearStartTime"]);
            foreach (var slot in msg.Targets)
            {
                // Each target's SlotBack effect appears at once. Moving it to first sibling draws
                // it behind the slot's other children.
                var eff = PlayTriggerPrefab(slot, prefab["SlotBack"]);
                eff.transform.SetAsFirstSibling();

                // Callbacks take no time in the sequence, so every SlotBack effect is hidden
                // together once the initial interval ends.
                sequence.AppendCallbackFix(() =>
                {
                    eff.SetActive(false);
                });
            }


        }

        [Handler]
        void OnHandle(DormammuSilenceTargetsTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {
                
            });
            DOVirtualEx.DelayedCallFix(timing["SlotEffectStartTime"], () =>
            {
                
            });
            DOVirtualEx.DelayedCallFix(timing["PortalAppearStartTime"], () =>
            {
                
            });
        }


        [Handler]
        void OnHandle(FlamesOfTheFaltineTriggerMessage_Remake msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {
                
            });
            DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () =>
            {
                
            });
        }
    }
}
