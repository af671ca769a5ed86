/*
 * These partial-class handlers turn trigger messages into visual effects for the message's source,
 * target slots and leaders. Each looks up prefab entries by string key in the owning character's
 * TriggerPrefab table, and some also read timing values through Data.Instance.LoadTiming. Most of
 * the work is wrapped in lambdas handed to InvokeNextFrame, queued in the order written, so the
 * setup, start and hit stages of one trigger keep a fixed order.
 * InternalQueueBlackPantherReflectAttack is a coroutine that waits for the reflect-attack message
 * before replaying a helper object.
 */
using System.Collections;
using System.Collections.Generic;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Action = System.Action;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    internal partial class TriggerShotModule : TriggerShotModuleBase
    {
        /// <summary>
        /// Moves resource effects toward the firing player. The LiveDataHolder flag chooses one of
        /// two paths: source slots charge energy toward a pivot and the board is then updated, or
        /// lines are shot from each target slot to msg.From and the last board icon is moved.
        /// </summary>
        private void InternalFireResourceToMe(GatherResourceFromTargetSlots msg)
        {
            var newAnim = LiveDataHolder.Instance.WhiteJahribyulRemoveResourceFireRemoveOldAnim;
            if (newAnim)
            {
                // The board pivot comes only from the first source, so Sources must hold at least
                // one slot; an empty list makes this index throw. The value is captured for the
                // FireResourceToBoard call queued below.
                var pivotPos = ((Electrozer) msg.Sources[0].Character).GetResourcePointPosition(msg.From.PlayerNo);

                foreach (var slot in msg.Sources)
                {
                    var resourcePos = ((Electrozer) slot.Character).GetResourcePointPosition(msg.From.PlayerNo);
                    var wp = resourcePos;
                    var pp = slot.Root;

                    // A new object is made for each source and parented under the slot root's
                    // parent with worldPositionStays false, then moved to the world point wp. Its
                    // localPosition is therefore the resource point expressed in that parent's
                    // space, and that local value is what ChargeEnergyToCharacter gets as its last
                    // argument.
                    var pivotPosObj = new GameObject("FireResourceToMe.resourcePointPivot");
                    pivotPosObj.transform.SetParent(pp.parent, false);
                    pivotPosObj.transform.position = wp;

                    // The start point is the local position of the resource child prefab for the
                    // firing player's number, turned into a world point by the source character's
                    // TransformPoint.
                    EffectFactory.ChargeEnergyToCharacter(slot.Character, slot.Character.TransformPoint(((Electrozer) slot.Character).ResourceChildPrefabs[msg.From.PlayerNo].transform.localPosition), wp, pivotPosObj.transform.localPosition);
                }

                if (msg?.Sources != null)
                    character.InvokeNextFrame(() => EffectFactory.WhiteBlink(character));

                // Board update uses the message's resource count and player number with the
                // first-source pivot found above.
                this.InvokeNextFrame(() => FireResourceToBoard(msg.SetPlayerResourceCount, msg.From.PlayerNo, pivotPos));
            }
            else
            {
                foreach (var slot in msg.Targets)
                {
                    // Each shot line is also kept in the From character's ShotResources list.
                    var line = EffectFactory.ShotEnergyFromSlotToSlot(slot, msg.From);
                    ((Electrozer) msg.From.Character).ShotResources.Add(line);

                    // This runs once per target with the same count and player number, so three
                    // targets spawn icons three times.
                    SpawnEnegyIconFromResourceCount(msg.SetPlayerResourceCount, msg.From.PlayerNo);
                }

                // After all targets are handled, the last resource icon of the firing player moves
                // to the From character's pivot position.
                var iconPos = ((Electrozer) msg.From.Character).GetResourcePivitPosition();
                BoardManager.GetBoard(character).ResourcePointsComponent.MoveLastIconTo(msg.From.PlayerNo, iconPos);
            }
        }

        /// <summary>
        /// [UX 슬롯블레이크]
        /// </summary>
        private void InternalBanSlotWithBigBoom(BaronZemoBreakSlotTriggerMessage msg)
        {
            // Two queued passes over the same targets: the first plays BigBoom under Root at each
            // slot's world position and rotation, the second plays the SlotBreak timeline parented
            // to each slot transform.
            var prefab = character.TriggerPrefab;

            this.InvokeNextFrame(() =>
                                 {
                                     foreach (var slot in msg.Targets)
                                     {
                                         var helper = EffectTool.PlayOnce(prefab["BigBoom"].Prefab, Root, slot.transform.position, slot.transform.rotation);
                                     }
                                 });

            this.InvokeNextFrame(() =>
                                 {
                                     foreach (var slot in msg.Targets)
                                     {
                                         var helper = DirectorTool.PlayOnce(prefab["SlotBreak"].Prefab, slot.transform);
                                     }
                                 });
        }

        /// <summary>
        /// Plays the Heal prefab on every target slot in one queued step.
        /// </summary>
        private void InternalPlayNightNurseAttack(NightNurseHealNearbyTriggerMessage msg)
        {
            var prefab = character.TriggerPrefab;
            this.InvokeNextFrame(() =>
                                 {
                                     foreach (var slot in msg.Targets)
                                     {
                                         var helper = PlayTriggerPrefab(slot, prefab["Heal"]);
                                     }
                                 });
        }

        private IEnumerator InternalQueueBlackPantherReflectAttack(GameObject helper)
        {
            // The coroutine stays suspended until a BlackPantherReflectAttackTriggerMessage is
            // seen, then replays the helper passed in.
            var wait = WaitFor.Message<BlackPantherReflectAttackTriggerMessage>();
            yield return wait;

            // The helper may be gone by the time the message arrives; Unity's overloaded null
            // check also treats a destroyed object as null, which skips the replay.
            if (helper != null)
            {
                helper.SetActiveTimelineObject(false);
                helper.Play();
            }
        }

        /// <summary>
        /// Three queued stages in order: red blinks on leaders and target characters, a
        /// TriggerStartEffect dispatch for From, then the attack, hits and damage reactions.
        /// </summary>
        private void InternalPlayBlackPantherReflectAttack(BlackPantherReflectAttackTriggerMessage msg)
        {
            var prefab = character.TriggerPrefab;

            this.InvokeNextFrame(() =>
                                 {
                                     foreach (var leader in msg.LeaderTargets)
                                     {
                                         EffectFactory.RedBlinkLeader(leader);
                                     }

                                     foreach (var slot in msg.Targets)
                                     {
                                         EffectFactory.RedBlink(slot.Character);
                                     }
                                 });

            this.InvokeNextFrame(() => new TriggerStartEffect {From = msg.From}.Dispatch());

            this.InvokeNextFrame(() =>
                                 {
                                     PlayTriggerPrefab(msg.From, prefab["Attack"]);

                                     foreach (var slot in msg.Targets)
                                     {
                                         PlayTriggerPrefab(slot, prefab["Hit"]);
                                         // Every target gets the same HitData taken from the
                                         // message's trigger.
                                         CharacterPlayDamaged(slot.Character, msg.Trigger.HitData);
                                     }

                                     foreach (var leader in msg.LeaderTargets)
                                     {
                                         // Leaders have no slot, so the Hit prefab is played
                                         // directly on their figure transform before their own
                                         // damaged reaction.
                                         EffectTool.PlayOnce(prefab["Hit"].Prefab, leader.FigureTransform);
                                         leader.PlayDamaged();
                                     }
                                 });
        }

        private void InternalPlayBuffTrigger(BuffTriggerMessage msg)
        {
            var prefab = character.TriggerPrefab;
            // Shake timing is read under the "Damaged" key for the owning character's card and
            // SummonType, not for each target.
            var timing = Data.Instance.LoadTiming(character.GetCard(), character.SummonType, "Damaged");

            this.InvokeNextFrame(() =>
                                 {
                                     foreach (var slot in msg.Targets)
                                     {
                                         GameObject buffHelper = null;
                                         var targetCharacter = slot.Character;
                                         // Slots without a character get neither the Buff nor the
                                         // BuffSlot prefab.
                                         if (targetCharacter != null)
                                         {
                                             buffHelper = PlayTriggerPrefab(slot, prefab["Buff"]);

                                             // The Buff prefab must contain an Fx_BuffImage child
                                             // carrying UiParticles, since the result is used
                                             // without a check.
                                             var buffParticleGameObject = buffHelper.FindChild("Fx_BuffImage");
                                             var particles = buffParticleGameObject.GetComponent<UiParticles.UiParticles>();
                                             // The material is copied before its texture is set,
                                             // so each target's figure image stays on its own
                                             // particles; writing to the shared material would
                                             // make every instance show the last target's image.
                                             particles.material = new Material(particles.material);
                                             particles.material.mainTexture = targetCharacter.FigureImageTransform.GetComponent<Image>().sprite.texture;

                                             PlayTriggerPrefab(slot, prefab["BuffSlot"]);
                                         }
                                     }
                                 });

            this.InvokeNextFrame(() =>
                                 {
                                     foreach (var target in GetCharacterFromTargetSlots(msg.Targets))
                                     {
                                         // Vibrato is rounded because DOShakePosition takes an
                                         // int; a timing value of 9.6 becomes 10.
                                         target.FigureImageTransform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], Mathf.RoundToInt(timing["ShakeVibrato"]));
                                     }
                                 });
        }

        private void InternalPlayWhiteTigerAttackTwice(WhiteTigerAttackTwiceTriggerMessage msg)
        {
            var prefab = character.TriggerPrefab;
            var timing = Data.Instance.LoadTiming(character.GetCard(), character.SummonType, "UXLogic");
            // The card is read now and captured, so the delayed callback uses the card the message
            // had when the handler ran.
            var card = msg.From.Character.Card;

            this.InvokeNextFrame(() => PlayTriggerPrefab(msg.From, prefab["FirstHit"]));
            this.InvokeNextFrame(() =>
                                 {
                                     new TriggerStartEffect {From = msg.From, Trigger = msg.Trigger}.Dispatch();
                                     // SecondHit starts EffectStartTime seconds after the start
                                     // effect is dispatched, then shows the source card's
                                     // "billboard" sprite through the helper's
                                     // MainTextureTargetContainer.
                                     DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
                                                                {
                                                                    var helper = PlayTriggerPrefab(msg.From, prefab["SecondHit"]);

                                                                    var container = helper.GetComponent<MainTextureTargetContainer>();
                                                                    var sprite = AssetBundleManager.LoadCardAsset<Sprite>(card.Name, "billboard");

                                                                    container.Apply(sprite);
                                                                }, false);
                                 });
        }

        private void InternalPlayNightmareDebuff(NightmareDebuffTriggerMessage msg)
        {
            var prefab = character.TriggerPrefab;
            // Stage order is Start on the source, then Slot on every target, then Debuff on every
            // target.
            this.InvokeNextFrame(() => PlayTriggerPrefab(msg.From, prefab["Start"]));

            this.InvokeNextFrame(() =>
                                 {
                                     foreach (var slot in msg.Targets)
                                     {
                                         var slotHelper = PlayTriggerPrefab(slot, prefab["Slot"]);
                                         // Scale is reset before reparenting; SetParent without a
                                         // second argument keeps the world pose, and the
                                         // SortingGroup, added if missing, fixes the draw order at
                                         // 5.
                                         slotHelper.transform.localScale = Vector3.one;

                                         slotHelper.transform.SetParent(Root);
                                         slotHelper.GetOrAddComponent<SortingGroup>().sortingOrder = 5;
                                     }
                                 });

            this.InvokeNextFrame(() =>
                                 {
                                     foreach (var slot in msg.Targets)
                                     {
                                         PlayTriggerPrefab(slot, prefab["Debuff"]);
                                     }
                                 });
        }

        private void InternalPlayEnchantressLeaderHeal(EnchantressLeaderHealTriggerMessage msg)
        {
            var prefab = character.TriggerPrefab;
            this.InvokeNextFrame(() =>
                                 {
                                     var helper = PlayTriggerPrefab(msg.From, prefab["Start"]);
                                     // The Start helper is moved to a point derived from the
                                     // source billboard transform and the "Pivot" prefab entry.
                                     helper.transform.position = GetPivotPositionAt(msg.From.Character.BillboardTransform, prefab["Pivot"]);
                                 });

            this.InvokeNextFrame(() =>
                                 {
                                     foreach (var leader in msg.LeaderTargets)
                                     {
                                         // Heal is played on each leader target in a later queued
                                         // step than Start.
                                         PlayTriggerPrefab(leader, prefab["Heal"]);
                                     }
                                 });
        }

        private void InternalPlayRadioactiveWarningStart(RadioactiveWarningStartTriggerMessage msg)
        {
            var prefab = character.TriggerPrefab;

            this.InvokeNextFrame(() =>
                                 {
                                     // Only the first target is used, so Targets must not be
                                     // empty.
                                     var slot = msg.Targets[0];
                                     var helper = PlayTriggerPrefab(slot, prefab["Front"]);
                                     // The Front helper is registered on the character as an
                                     // object to despawn along with it.
                                     slot.Character.AddDespawnObject(helper);

                                     // The presentation handler gets the card id, a factory that
                                     // plays the Slot prefab on an around-slot, and a callback
                                     // that plays the returned object's director when both the
                                     // object and its PlayableDirectorHelper exist.
                                     DynamicPresentationHandler.SetSlotPresentationAroundCharacter(
                                         slot.Character.Card.CardId,
                                         aroundSlot => PlayTriggerPrefab(aroundSlot, prefab["Slot"]),
                                         obj =>
                                         {
                                             if (obj != null)
                                             {
                                                 var directorHelper = obj.GetComponent<PlayableDirectorHelper>();
                                                 if (directorHelper != null)
                                                     directorHelper.Play();
                                             }
                                         });
                                 });
        }

        private void InternalPlayRadioactiveWarningEachTurn(RadioactiveWarningEachTurnTriggerMessage msg)
        {
            var prefab = character.TriggerPrefab;

            // Damage prefabs are queued for all targets before any damaged reaction, with each
            // reaction using the trigger's HitData.
            this.InvokeNextFrame(() =>
                                 {
                                     foreach (var slot in msg.Targets)
                                     {
                                         PlayTriggerPrefab(slot, prefab["Damage"]);
                                     }
                                 });

            this.InvokeNextFrame(() =>
                                 {
                                     foreach (var slot in msg.Targets)
                                     {
                                         CharacterPlayDamaged(slot.Character, msg.Trigger.HitData);
                                     }
                                 });
        }
    }
}
