/*
 * Plays the visual side of several duel trigger effects: each override receives a trigger message,
 * reads prefab, timing and easing tables keyed by string from its trigger data, spawns effect
 * prefabs at slots and drives motion with DOTween tweens and sequences. Silence defers playback of
 * its effect's timeline until the condition is removed, through a callback registered with
 * ConditionPresentation. The drone handlers share helperList: TacticalRetrievalRemake fills it as
 * each box lands, and TacticalRetrievalBreakEnd plays every helper in it.
 * TacticalRetrievalBreakEnd therefore needs to run after the Remake sequence has fired its
 * callbacks.
 */
using ZenviRen.Data;
using UnityEngine;
using ZenviRen.DuelScene;
using ZenviRen.CommonTools;
using DG.Tweening;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using IxmeZa;
using System.Linq;
using Sirenix.Utilities;
using System;
using Char = System.Char;
using ZenviRen.AssetBundle;
using Melvezo;

namespace ZenviRen.DuelScene
{
    partial class TriggerShotModule : TriggerShotModuleBase
    {
        #region CHARACTER

        /// <summary>
        /// For each target holding a character that is not yet registered for this condition ID,
        /// spawns the front silence effect and registers a removal callback that plays its timeline
        /// helper. Skipping registered characters keeps a reapplied condition from stacking a
        /// second effect.
        /// </summary>
        public override void SilenceCharacter(SilenceCharacterTriggerMessage msg)
        {
            var prefab = msg.TriggerData.TriggerPrefab;
            var timing = msg.TriggerData.TimingDictionary;

            foreach (var t in msg.Targets)
            {
                if (t.Character == null) continue;
                if (ConditionPresentation.IsRegisteredCharacterCondition(msg.ConditionID, t.Character.Card.CardId)) continue;

                var helper = PlayTriggerPrefab(t, prefab["SilenceFront"]).GetComponent<PlayableDirectorHelper>();
                ConditionPresentation.SetOnRemoveCharacterCondition(msg.ConditionID, t.Character.Card.CardId, () =>
                {
                    // Unity's overloaded null check also catches a helper whose object was
                    // destroyed before the condition ended.
                    if (helper != null) helper.Play();
                });
            }

            var cList = GetCharacterFromTargetSlots(msg.Targets);
            // Vibrato is stored as a float in the timing table, and the cast truncates it, so 10.7
            // becomes 10.
            foreach (var c in cList) c.FigureTransform.DOShakePosition
                    (timing["ShakeDuration"], timing["ShakeStrength"], (int)timing["ShakeVibrato"]);
        }

        public override void SquirrelGirlSummonSquirrels(SquirrelGirlSummonSquirrelsTriggerMessage msg)
        {
            var prefab = msg.TriggerData.TriggerPrefab;
            var timing = msg.TriggerData.TimingDictionary;
            var easing = msg.TriggerData.EasingDictionary;

            Vector3 refVector = Vector3.zero;

            // Only the card ID squirrelgirl4 uses the alternate pivot; every other card uses
            // PivotStart.
            string currentPivotName = msg.From.Character.Card.CardId == "squirrelgirl4" ? "PivotStart2" : "PivotStart";

            {
                Vector3 pos = GetPivotPositionAt(msg.From.Character.BillboardTransform, prefab[currentPivotName]);
                var obj = PlayTriggerPrefab(msg.From, prefab["SquirrelStart"]);
                obj.transform.position = pos;
            }

            {
                // The start burst and the moving squirrel are both placed at the same pivot on the
                // billboard.
                Vector3 pos = GetPivotPositionAt(msg.From.Character.BillboardTransform, prefab[currentPivotName]);
                var obj = PlayTriggerPrefab(msg.From, prefab["Squirrel"]);
                obj.transform.position = pos;
                obj.transform.localScale = Vector3.one;

                // Parenting to the character makes the squirrel follow the figure; the default
                // SetParent keeps the world position just set.
                obj.transform.SetParent(msg.From.Character.transform);

                // Turning off self-destruction leaves the pooled object alive until the tween's
                // OnComplete despawns it.
                obj.GetComponent<EffectController>().SelfDestroyAfterComplete = false;

                var tails = obj.GetComponentsInChildren<TrailRenderer>();
                // A reused pooled instance would otherwise draw a trail streak from its previous
                // location to the new pivot.
                for (int i = 0; i < tails.Length; ++i) tails[i].Clear();

                // With SetRelative the end value is an offset added to the start position;
                // refVector is zero here, so SquirrelMoveDuration and the easing decide when the
                // despawn fires.
                var tweener = obj.transform.DOMove(refVector, timing["SquirrelMoveDuration"]);
                tweener.SetEase(easing["SquirrelMoveEasing"]);
                tweener.SetRelative();
                tweener.OnComplete(() => { EffectPrefabPool.Despawn(obj); });
            }
        }
        #endregion

        /// <summary>
        /// Takes its web, pivot and head objects from the source slot's own prefab table rather
        /// than from the trigger data. The pivot and the head tween toward the target separately.
        /// Only the head's completion restores the pivot's children and despawns the web, so the
        /// tail duration sets how long the web lasts.
        /// </summary>
        public override void SpiderManWebShoot(SpiderManWebShootTriggerMessage msg)
        {
            GameObject web = msg.From.TriggerPrefab["Web"];
            GameObject pivot = msg.From.TriggerPrefab["MovePivot"];

            GameObject head = msg.From.TriggerPrefab["WebHead"];

            var prefab = msg.TriggerData.TriggerPrefab;
            var timing = msg.TriggerData.TimingDictionary;
            var easing = msg.TriggerData.EasingDictionary;

            var movePivot = pivot.transform;

            Action<Transform, bool> setActiveChilds = (t, b) =>
            {
                for (int i = 0; i < t.childCount; i++)
                {
                    var child = t.GetChild(i);
                    if (child != null)
                        child.gameObject.SetActive(b);
                }
            };

            // The pivot's children are hidden during the flight and shown again when the head
            // arrives.
            setActiveChilds.Invoke(movePivot, false);
            web.SetActive(true);
            {
                var soundTag = web.GetComponent<SoundTag>();
                if (soundTag != null)
                    soundTag.PlaySoundGroup(SoundType.Particle, (MusicLane)character.Slot.Column);

                var tweener = movePivot.transform.DOMove(msg.TargetTransform.position, timing["ShootDuration"]);
                tweener.SetEase(easing["ShootEasing"]);
            }

            {
                var tweener = head.transform.DOMove(msg.TargetTransform.position, timing["TailShootDuration"]);
                tweener.SetEase(easing["TailShootEasing"]);
                tweener.OnComplete(() =>
                {
                    setActiveChilds.Invoke(movePivot, true);
                    EffectPrefabPool.Despawn(web);
                });
            }
        }

        public override void HydraStrikeStart(HydraStrikeStartTriggerMessage msg)
        {
        }

        #region DRONE

        /// <summary>
        /// Spawns the drone with its card sprite applied, sends the resource change to the board
        /// starting from the source slot's position, and plays the Break prefab taken from
        /// msg.Trigger's table.
        /// </summary>
        public override void TacticalRetrieval(TacticalRetrievalTriggerMessage_Remake msg)
        {
            var prefab = msg.TriggerData.TriggerPrefab;
            var timing = msg.TriggerData.TimingDictionary;
            var easing = msg.TriggerData.EasingDictionary;

            Vector3 offset = new Vector3(3.0f, -2.8f, 3.7f);

            var obj = PlayTriggerPrefab(msg.From, prefab["Drone"]);
            var mainTextureTargets = obj.GetComponent<MainTextureTargetContainer>();
            if(mainTextureTargets != null)
            {
                mainTextureTargets.Apply(AssetBundleManager.LoadCardAsset<Sprite>("SHIELDTrainingDrone", "character"));
            }

            FireResourceToBoard(msg.SetPlayerResourceCount, msg.SetPlayerResourceCount.PlayerNo, msg.From.transform.position);
            PlayTriggerPrefab(msg.From, msg.Trigger.TriggerPrefab["Break"]);
        }

        /// <summary>
        /// Spawns the drone, then queues one callback for each target slot that holds a character,
        /// each followed by an EachBoxDelay interval. With three occupied slots and a delay of 0.2,
        /// boxes start at 0, 0.2 and 0.4 seconds.
        /// </summary>
        public override void TacticalRetrievalRemake(TacticalRetrievalTriggerMessage_Remake msg)
        {

            var prefab = msg.TriggerData.TriggerPrefab;
            var timing = msg.TriggerData.TimingDictionary;
            var easing = msg.TriggerData.EasingDictionary;

            Vector3 offset = new Vector3(3.0f, -2.8f, 3.7f);

            var obj = PlayTriggerPrefab(msg.From, prefab["Drone"]);
            var mainTextureTargets = obj.GetComponent<MainTextureTargetContainer>();
            if (mainTextureTargets != null)
            {
                mainTextureTargets.Apply(AssetBundleManager.LoadCardAsset<Sprite>("SHIELDTrainingDrone", "character"));
            }

            var seq = DOTween.Sequence();

            foreach (var slot in msg.Targets)
            {
                if (slot.Character == null)
                    continue;

                seq.AppendCallbackFix(() =>
                {
                    var box = PlayTriggerPrefab(slot, prefab["Box"]);
                    // The landing point is the spawn position plus offset: a box spawned at the
                    // origin lands at (3, -2.8, 3.7).
                    Vector3 originPos = box.transform.position + offset;
                    box.transform.position = originPos;
                    // TacticalRetrievalBreakEnd later plays every helper collected here.
                    helperList.AddIfNotNull(box.GetComponent<PlayableDirectorHelper>());
                    // The box is lifted from its landing point and tweened back down onto
                    // originPos.
                    box.transform.position = box.transform.position.OverrideY(10f);
                    var move = box.transform.DOMove(originPos, timing["BoxMoveDuration"]);
                    move.SetEase(easing["BoxMoveEasing"]);
                    var moveSeq = DOTween.Sequence();
                    moveSeq.Append(move);
                    // Dust appears only once the drop tween has finished, at the landing point.
                    moveSeq.AppendCallbackFix(() =>
                   {
                       var dust = PlayTriggerPrefab(slot, prefab["Dust"]);
                       dust.transform.position = originPos;
                   }
                    );
                }
                );

                seq.AppendIntervalFix(timing["EachBoxDelay"]);
            }
        }

        /// <summary>
        /// Uses the same EachBoxDelay stagger and the same offset as TacticalRetrievalRemake, so
        /// each slot's speedline appears in turn, offset from its slot as that slot's box is.
        /// </summary>
        public override void TacticalRetrievalBreakStart(TacticalRetrievalTriggerMessage_Remake msg)
        {
            var prefab = msg.TriggerData.TriggerPrefab;
            var timing = msg.TriggerData.TimingDictionary;
            var easing = msg.TriggerData.EasingDictionary;

            Vector3 offset = new Vector3(3.0f, -2.8f, 3.7f);

            var seq = DOTween.Sequence();
            foreach (var slot in msg.Targets)
            {
                if (slot.Character == null)
                    continue;

                seq.AppendCallbackFix(() =>
                {
                    var obj = PlayTriggerPrefab(slot, prefab["Speedline"]);
                    obj.transform.position = obj.transform.position + offset;
                }
                );
                seq.AppendIntervalFix(timing["EachBoxDelay"]);
            }
        }

        /// <summary>
        /// Hides each collected helper's timeline object before playing it.
        /// </summary>
        public override void TacticalRetrievalBreakEnd(TacticalRetrievalTriggerMessage_Remake msg)
        {
            foreach (var helper in helperList)
            {
                helper.SetActiveTimelineObject(false);
                helper.Play();
            }
        }
        #endregion

        /// <summary>
        /// Plays the start effect on the billboard and shakes the figure. It then orients a
        /// speedline effect from the source slot's position toward the first target. Indexing
        /// Targets[0] requires at least one target; an empty list throws.
        /// </summary>
        public override void HulkMeleeAttackStart(HulkMeleeAttackStartTriggerMessage msg)
        {
            var prefab = msg.TriggerData.TriggerPrefab;
            var timing = msg.TriggerData.TimingDictionary;

            {
                var effect = EffectTool.PlayOnce(prefab["Start"].Prefab, character.BillboardTransform);
                character.FigureTransform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], (int)timing["ShakeVibrato"]);
            }

            var firstSlot = msg.Targets[0];

            {
                var effect = EffectTool.PlayOnce(prefab["Speedline"].Prefab, character.transform);

                // Only the first target sets the speedline's direction, even when several slots
                // are hit.
                var pos = firstSlot.transform.position;
                var direction = msg.From.transform.position;
                var effectRot = effect.GetComponent<EffectRotationHelper>();
                if (effectRot != null)
                {
                    effectRot.Process(direction,pos);
                }
            }
        }

        /// <summary>
        /// Plays both the Slot and SlotFront prefabs on every target slot.
        /// </summary>
        public override void CalamitousPortalDisappear(CalamitousPortalDisappearTriggerMessage msg)
        {
            var prefabs = msg.TriggerData.TriggerPrefab;
            var mat = msg.From.Character.GetRelatedMaterial();
            var timing = msg.TriggerData.TimingDictionary;

            foreach (var slot in msg.Targets)
            {
                PlayTriggerPrefab(slot, prefabs["Slot"]);
                PlayTriggerPrefab(slot, prefabs["SlotFront"]);
            }
        }

    }

}
