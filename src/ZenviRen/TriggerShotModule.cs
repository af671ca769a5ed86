using System;
using System.Collections.Generic;
using UnityEngine;
using Melvezo;
using ZenviRen.AssetBundle;
using ZenviRen.Data;
using ZenviRen.Presentation;
using DG.Tweening;
using DG.Tweening;
using IxmeZa;
using ZenviRen.Data;
using ZenviRen;
using TMPro;
using Transform = UnityEngine.Transform;
using Image = UnityEngine.UI.Image;

namespace ZenviRen
{
    namespace DuelScene
    {
        /// <summary>
        /// 트리거 처리용 모듈
        /// 각 트리거 프리팹은 자유롭게 작성 가능하게 만든다.
        /// </summary>
        internal partial class TriggerShotModule : TriggerShotModuleBase
        {
            [Handler]
            void OnHandle(BlackPantherReflectAttackTriggerMessage msg)
            {
                var timing = msg.Trigger.TriggerTiming;
                var prefab = msg.Trigger.TriggerPrefab;

                // Every delay counts from when the handler runs. The configured times, not the
                // order of these calls, decide what plays first.
                DOVirtualEx.DelayedCallFix(timing["HitBlinkStartTime"], ()=>
                    {
                        PlayTriggerPrefab(prefab["HitBlink"]);
                    }
                );

                DOVirtualEx.DelayedCallFix(timing["TriggerBlinkStartTime"], ()=>
                    {
                        PlayTriggerPrefab(prefab["TriggerBlink"]);
                    }
                );

                DOVirtualEx.DelayedCallFix(timing["ReflectStartTime"],
                    () =>
                    {
                        PlayTriggerPrefab(prefab["Reflect"]);
                    }
                );
            }

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls Slot.Owner/CheStyleEffectCamera, names of another presentation model (CheStyleEffectCamera shakes, message fields, step functions) that this code does not hold.
            [Handler]
            void OnHandle(BuffTriggerMessage msg)
            {
                var timing = msg.Trigger.TriggerTiming;
                var prefab = msg.Trigger.TriggerPrefab;

                DOVirtualEx.DelayedCallFix(timing["FireStartTime"],
                    () =>
                    {
                        PlayTriggerPrefab(prefab["FirePool"]);
                    }
                );

                DOVirtualEx.DelayedCallFix(timing["ShakeStartTime"],
                    ()=>
                    {
                        // The owner's side shakes all user cards. The other side uses the keyed
                        // "EnemyShake" shake.
                        if (msg.From.Owner)
                            CheStyleEffectCamera.ShakeUserAllCards(1, 1);
                        else
                            CheStyleEffectCamera.ShakeCheStyle(1, 0).SetKey("EnemyShake");
                    }
                );
            }
#endif

            [Handler]
            void OnHandle(WhiteTigerAttackTwiceTriggerMessage msg)
            {
                var timing = msg.Trigger.TriggerTiming;
                var prefab = msg.Trigger.TriggerPrefab;

                var card = msg.From.Character.Card;
                DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => PlayTriggerPrefab(prefab["Effect"]));
                // The second attack is hooked onto the card's last battle-line attack rather than
                // onto a fixed time.
                DynamicPresentationHandler.SetBattleLineAttackInterrupt(card.CardId, timing["SecondDuration"],
                    InterruptTiming.LastAttack, () => PlayTriggerPrefab(prefab["SecondAttack"]));
            }

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls CheStyleEffectCamera, names of another presentation model (CheStyleEffectCamera shakes, message fields, step functions) that this code does not hold.
            [Handler]
            void OnHandle(NightmareDebuffTriggerMessage msg)
            {
                var timing = msg.Trigger.TriggerTiming;
                var prefab = msg.Trigger.TriggerPrefab;

                DOVirtualEx.DelayedCallFix(timing["EffectStartTime"],
                    () =>
                    {
                        PlayTriggerPrefab(prefab["Effect"]);
                        CheStyleEffectCamera.ShakeUserAllCards();
                    }
                );
                
                DOVirtualEx.DelayedCallFix(timing["DebuffStartTime"],
                    () =>
                    {
                        PlayTriggerPrefab(prefab["Debuff"]);
                    }
                );

                // The Debuff prefab is destroyed after the trigger's total Duration, independently
                // of DebuffStartTime.
                DOVirtualEx.DelayedCallFix(msg.Trigger.Duration,
                    () => {
                        GameObjectEx.Destroy(
                            prefab["Debuff"]);
                    }
                );
            }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls CheStyleEffectCamera, names of another presentation model (CheStyleEffectCamera shakes, message fields, step functions) that this code does not hold.
            [Handler]
            void OnHandle(EnchantressLeaderHealTriggerMessage msg)
            {
                var timing = msg.Trigger.TriggerTiming;
                var prefab = msg.Trigger.TriggerPrefab;

                DOVirtualEx.DelayedCallFix(timing["EffectStartTime"],
                    () =>
                    {
                        PlayTriggerPrefab(prefab["Effect"]);
                        CheStyleEffectCamera.ShakeUserAllCards();
                    }
                );
                
                DOVirtualEx.DelayedCallFix(timing["HealStartTime"],
                    () =>
                    {
                        PlayTriggerPrefab(prefab["Heal"]);
                    }
                );
            }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls CheStyleEffectCamera, names of another presentation model (CheStyleEffectCamera shakes, message fields, step functions) that this code does not hold.
            [Handler]
            void OnHandle(RadioactiveWarningStartTriggerMessage msg)
            {
                var timing = msg.Trigger.TriggerTiming;
                var prefab = msg.Trigger.TriggerPrefab;

                DOVirtualEx.DelayedCallFix(timing["EffectStartTime"],
                    () => {
                        PlayTriggerPrefab(prefab["Effect"]);
                        CheStyleEffectCamera.ShakeUserAllCards();
                    }
                );
            }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls CheStyleEffectCamera, names of another presentation model (CheStyleEffectCamera shakes, message fields, step functions) that this code does not hold.
            [Handler]
            void OnHandle(RadioactiveWarningEachTurnTriggerMessage msg)
            {
                var timing = msg.Trigger.TriggerTiming;
                var prefab = msg.Trigger.TriggerPrefab;

                DOVirtualEx.DelayedCallFix(timing["EffectStartTime"],
                    () => {
                        PlayTriggerPrefab(prefab["Effect"]);
                        CheStyleEffectCamera.ShakeUserAllCards();
                    }
                );

                DOVirtualEx.DelayedCallFix(timing["HitStartTime"],
                    () => {
                        PlayTriggerPrefab(prefab["Hit"]);
                    }
                );
            }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls CheStyleEffectCamera, names of another presentation model (CheStyleEffectCamera shakes, message fields, step functions) that this code does not hold.
            [Handler]
            void OnHandle(SandManDebuffTriggerMessage msg)
            {
                var timing = msg.Trigger.TriggerTiming;
                var prefab = msg.Trigger.TriggerPrefab;

                var fromCharacter = msg.From.Character;
                
                DOVirtualEx.DelayedCallFix(timing["EffectStartTime"],
                    () =>
                    {
                        PlayTriggerPrefab(prefab["Effect"]);
                        CheStyleEffectCamera.ShakeUserAllCards();
                    }
                );
                
                DOVirtualEx.DelayedCallFix(timing["Target"],
                    () =>
                    {
                        // The character is checked when the delay ends, because it may be gone by
                        // then.
                        if (fromCharacter == null)
                            return;

                        PlayTriggerPrefab(prefab["Debuff"], fromCharacter.BillboardTransform);
                    }
                );
                
                DOVirtualEx.DelayedCallFix(msg.Trigger.Duration,
                    () => GameObjectEx.Destroy(prefab["Debuff"])
                );
            }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls Melvezo.LButton/Character.CachedTransform/Character.Size/ParticleSystem.StopAndClear, names of another presentation model (CheStyleEffectCamera shakes, message fields, step functions) that this code does not hold.
            [Handler]
            void OnHandle(SmartMissileTriggerMessage_Remake msg)
            {
                var timing = msg.Trigger.TriggerTiming;
                var prefab = msg.Trigger.TriggerPrefab;
                var height = timing["Height"];
                var radius = timing["Radius"];                
                
                // Rounded because timings are floats. At zero or below, the loop below never runs
                // and no missile fires for any target.
                var missileCount = Mathf.RoundToInt(timing["MissileCount"]);
                
                //타겟인 캐릭터마다 미사일을 발사하도록 한다.
                foreach (var slot in msg.Targets)
                {
                    var character = slot.Character;
                    // Slots without a character get no missiles.
                    if (character == null)
                        continue;

                    // The centre comes from the character and the origin from the slot; their
                    // difference sets the missile's direction.
                    var center = slot.Character.CharacterCenterTransform;
                    var origin = slot.transform.position;
                    var seq = DOTween.Sequence();

                    for (int i = 0; i < missileCount; i++)
                    {
                        // Only the last missile schedules destruction of its hit effect. Earlier
                        // hit effects are left to that cleanup or to their own prefab.
                        bool lastHit = i == missileCount - 1;
                        // Only even indices play a hit effect. For 5 missiles these are i = 0, 2
                        // and 4.
                        var playHitEffect = i % 2 == 0;

                        DOTweenEx.AppendCallbackFix(seq, 
                        () =>
                        {
                            var missile = PlayTriggerPrefab(prefab["Missile"]);
                            if (missile == null)
                                return;
                            
                            var button = missile.GetComponentInChildren<Melvezo.LButton>();
                            
                            // The listener is added once per spawned missile. It fires only when
                            // the button is pressed, not when the missile spawns.
                            button?.onDown.AddListenerOnce(
                                () =>
                                {
                                    // Each missile's press deals its share of the current HP in
                                    // 1-damage hits. With HP 10 and 3 missiles that is ceil(10 /
                                    // 3) = 4 hits, and the loop stops early once HP reaches 0.
                                    var hitCount = Mathf.CeilToInt((float)character.HP / missileCount);

                                    for (int j = 0; j < hitCount; j++)
                                    {
                                        DirectReceiveAttack(character, 1);

                                        if (character.HP <= 0)
                                            break;
                                    }
                                }
                            );
                        
                            // The missile stays inactive while its hit effect and flight path are
                            // set up, and is reactivated at the end of this callback.
                            missile.SetActive(false);

                            // Releases the button after MissileDuration, so the press started
                            // above is always paired with an onUp.
                            DOVirtualEx.DelayedCallFix(timing["MissileDuration"], () =>
                                button.onUp.Invoke());
                            
                            if (playHitEffect)
                            {
                                var hitEffect = PlayTriggerPrefab(prefab["HitEffect"], character.CachedTransform);

                                var emitterPivot = hitEffect.FindChildByName("EmitterPivot");
                                
                                List<Vector3> pivotList = new List<Vector3>();
                                Debug.Log($"character.Size = {character.Size}");
                                // Builds a Size × Size grid of local offsets for the emitters. For
                                // Size 2 that gives (0,0,0), (0,0,1), (1,0,0) and (1,0,1).
                                for (int ix = 0; ix < character.Size; ix++)
                                {
                                    for (int iz = 0; iz < character.Size; iz++)
                                    {
                                        pivotList.Add(new Vector3(ix, 0, iz));
                                    }
                                }
                                
                                var pivotInstances = new List<Transform>();
                                void SetEffect(bool activate)
                                {
                                    for (int p = 0; p < pivotList.Count; p++)
                                    {
                                        // The first call to SetEffect duplicates the emitter pivot once
                                        // per grid cell. Later calls reuse those copies.
                                        if (pivotInstances.Count <= p)
                                        {
                                            var pivotInstance = emitterPivot.Duplicate();
                                            pivotInstance.transform.localPosition = pivotList[p];
                                            pivotInstances.Add(pivotInstance.transform);
                                        }
                                        
                                        // Expects the emitter to be the first child of the pivot.
                                        var emitter = pivotInstances[p].GetChild(0);
                                        var particles = emitter.GetComponentsInChildren<ParticleSystem>(true);

                                        foreach (var particle in particles)
                                        {
                                            if (activate)
                                                particle.Play();
                                            else
                                                particle.StopAndClear();
                                            
                                            // The particle object is activated after Play or
                                            // StopAndClear in both cases.
                                            particle.gameObject.SetActive(true);
                                        }
                                    }
                                }

                                DOVirtualEx.DelayedCallFix(timing["HitEffectDurationStart"],
                                    () => SetEffect(true));

                                DOVirtualEx.DelayedCallFix(timing["HitEffectDurationEnd"],
                                    () => SetEffect(false));

                                if (lastHit)
                                    DOVirtualEx.DelayedCallFix(timing["TotalDuration"], () =>
                                    {
                                        GameObjectEx.Destroy(hitEffect);
                                    });
                            }

                            Transform missilePrefab = missile.transform;

                            // Horizontal offset pointing from the character's centre toward the
                            // slot, with length Radius.
                            var pivot = (origin - center.position).normalized * radius;
                
                            // 360 / missileCount is integer division before the float multiply.
                            // With 4 missiles the yaw is 20 + 90 × [0.5, 1.5), so between 65 and
                            // 155 degrees.
                            var randomRotation = Quaternion.Euler(
                                0,
                                20 + (360 / missileCount * UnityEngine.Random.Range(0.5f, 1.5f)),
                                0);

                            Vector3 randomHorizontalPosition = randomRotation * pivot;
                
                            // After GoUpDownTotalDuration the missile snaps to its horizontal
                            // spot, whatever state the up and down tweens are in.
                            DOVirtualEx.DelayedCallFix(timing["GoUpDownTotalDuration"],
                                () => missilePrefab.SetLocalPosition(randomHorizontalPosition));

                            //타원을 만들고 토큰 위치에 다시 배치
                            DOVirtualEx.TweenLocalPosition(missilePrefab, randomHorizontalPosition.SetY(height),
                                timing["GoUpDuration"]
                            ).onComplete = () =>
                            {
                                //다시 본래 위치로
                                DOVirtualEx.TweenLocalPosition(missilePrefab, randomHorizontalPosition,
                                    timing["GoDownDuration"]);
                            };
                            missile.SetActive(true);

                        }
                        );
                            
                        // Spaces consecutive missiles on one target. Each target has its own
                        // sequence, so the targets fire in parallel.
                        DOTweenEx.AppendIntervalFix(seq, timing["EachMissileDelay"]);
                    }
                }
            }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls DirectReceiveAttack/CharacterHitData.Damage/Slot.CachedTransform, names of another presentation model (CheStyleEffectCamera shakes, message fields, step functions) that this code does not hold.
            [Handler]
            void OnHandle(SupressiveFireTriggerMessage msg)
            {
                var prefab = msg.Trigger.TriggerPrefab;
                var timing = msg.Trigger.TriggerTiming;
                var hitData = msg.Trigger.HitData;
                // The first target is the aim, shot and hit point, so Targets must not be empty.
                var centerTarget = msg.Targets[0];

                void DirectHit()
                {
                    DirectReceiveAttack(centerTarget.Character, hitData.Damage, false);
                }
                
                System.Action<GameObject> clearTrailRenderer = x =>
                {
                    foreach (var trailRenderer in x.GetComponentsInChildren<TrailRenderer>())
                    {
                        trailRenderer.Clear();
                        trailRenderer.gameObject.SetActive(false);
                    }
                };
                
                //조준 프리팹
                DOVirtualEx.DelayedCallFix(timing["AimStartTime"], () =>
                    {
                        PlayTriggerPrefab(prefab["Aim"], centerTarget);
                    }
                );
                
                //슈팅 시작
                DOVirtualEx.DelayedCallFix(timing["ShotStartTime"], () =>
                    {
                        var shootPrefab = PlayTriggerPrefab(prefab["Shoot"], Root);
                        // Points the shot at the centre target relative to Root, before the trails
                        // restart.
                        shootPrefab.transform.LookAtDirectional(centerTarget.CachedTransform, Root);

                        //trail도 꺼준다.
                        foreach (var trail in shootPrefab.GetComponentsInChildren<TrailRenderer>())
                        {
                            // Clearing the trail and toggling its object restarts it from the
                            // shooter's new orientation, so no streak is drawn from earlier
                            // positions.
                            trail.Clear();
                            trail.gameObject.SetActive(false);
                            trail.gameObject.SetActive(true);
                        }
                    }
                );

                //탄 끝
                DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () =>
                    {
                        var hitPrefab = PlayTriggerPrefab(prefab["Hit"], centerTarget);
                        
                        // The hit prefab's trails are cleared and hidden before damage is applied.
                        clearTrailRenderer(hitPrefab);

                        DirectHit();
                    }
                );
            }
#endif

            [Handler]
            void OnHandle(SupressiveFireConditionHandlerMessage msg)
            {
                var prefab = msg.Trigger.TriggerPrefab;
                
                foreach (var target in msg.Targets)
                {
                    // The debuff plays on every target, including slots with no character. Only
                    // the removal hook needs a character.
                    PlayTriggerPrefab(target, prefab["Debuff"]);

                    var character = target.Character;

                    if (character == null)
                        continue;

                    ConditionPresentation.SetOnRemoveCharacterCondition(msg.ConditionID, character.Card.CardId,
                        () => {
                            // When the condition is removed, only the first child under the
                            // billboard's "Debuff" node is destroyed. If there is no such node,
                            // nothing happens.
                            character.BillboardTransform.Find("Debuff")?.GetChild(0).gameObject.Destroy();
                        });
                }
            }

            [Handler]
            void OnHandle(TonyStarkTransformTriggerMessage msg)
            {
                var prefab = msg.Trigger.TriggerPrefab;
                var timing = msg.Trigger.TriggerTiming;
                var fromCharacter = msg.From.Character;

                DOVirtualEx.DelayedCallFix(timing["EffectStartTime"],
                    () =>
                    {
                        // fromCharacter is read when the handler runs and is used when the delay
                        // ends.
                        PlayTriggerPrefab(prefab["Effect"],
                            fromCharacter.BillboardTransform);
                    }
                );

                // The effect always plays. The transform prefab is scheduled only when IsTransform
                // is set.
                if (msg.IsTransform == false)
                    return;
                
                DOVirtualEx.DelayedCallFix(timing["TransformStartTime"],
                    () =>
                    {
                        PlayTriggerPrefab(prefab["Transform"],
                            fromCharacter.BillboardTransform);
                    }
                );
            }

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls MeteorStrikeTriggerMessage_Remake.Sections/getPresentationResource, names of another presentation model (CheStyleEffectCamera shakes, message fields, step functions) that this code does not hold.
            [Handler]
            void OnHandle(MeteorStrikeTriggerMessage_Remake msg)
            {
                var timing = msg.Trigger.TriggerTiming;
                var easing = msg.Trigger.TriggerEasing;

                var slotSize = Slot.GetSize();

                Action<Slot> makeMeteorStrikeOnSection = (section) =>
                {
                    var meteor = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    meteor.transform.SetParent(section.transform, false);
                    // Each meteor starts at Height above the section and tweens down to the local
                    // origin over MeteorDuration.
                    meteor.SetLocalPosition(Vector3.zero.SetY(timing["Height"]));
                    meteor.SetLocalScale(new Vector3(slotSize, timing["MeteorVerticalSize"], slotSize));

                    var duration = timing["MeteorDuration"];

                    var tween = DOVirtualEx.TweenLocalPosition(meteor.transform, Vector3.zero, duration);
                    DOVirtualEx.DelayedCallFix(duration, () => GameObjectEx.Destroy(meteor));
                    DOVirtualEx.TweenLocalRotation(meteor.transform, Vector3.zero,duration);
                    DOVirtualEx.TweenLocalScale(meteor.transform,
                        new Vector3(slotSize, timing["MeteorVerticalSize"], slotSize),
                        duration);

                    TweenParams ease;
                    
                    // Only "InSine" selects an ease. Any other string, including null, keeps the
                    // default tween parameters.
                    switch (easing)
                    {
                        case "InSine":
                            ease = new TweenParams().SetEase(Ease.InSine);
                            break;
                        default:
                            ease = new TweenParams();
                            break;
                    }
                    
                    tween.SetAs(ease);
                };

                DOVirtualEx.DelayedCallFix(timing["MeteorStartTime"],
                    () =>
                    {
                        foreach (var section in msg.Sections)
                            makeMeteorStrikeOnSection(section);
                    }
                );

                //임팩트
                DOVirtualEx.DelayedCallFix(timing["HitStartTime"],
                    () =>
                    {
                        foreach (var section in msg.Sections)
                        {
                            // The impact prefab is looked up by each section's card name, so every
                            // section can use a different impact.
                            var prefab = PlayTriggerPrefab(getPresentationResource<GameObject>(section.Card.Name, "Impact"));
                            //콜라이더를 넓힌다.
                            prefab.transform.SetLocalPosition(Vector3.zero);
                            // Scaled to the slot size so it covers a whole slot.
                            prefab.transform.SetLocalScale(Vector3.one * slotSize);
                        }
                    }
                );
            }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls BlackWidowDiscardTriggerMessage.Value/BlackWidowDiscardTriggerMessage.IsOpponent, names of another presentation model (CheStyleEffectCamera shakes, message fields, step functions) that this code does not hold.
            [Handler]
            void OnHandle(BlackWidowDiscardTriggerMessage msg)
            {
                var prefab = msg.Trigger.TriggerPrefab;
                var timing = msg.Trigger.TriggerTiming;
                var fromCharacter = msg.From.Character;

                // The hand position is computed once when the handler runs, not when the effects
                // fire.
                Vector3 handPos = GetPivotPositionAt(fromCharacter.BillboardTransform, prefab["Pivot"]);
                Transform oppHand = Root.FindChildByName("OpponentPlayerHandPivot");
                
                DOVirtualEx.DelayedCallFix(timing["EffectStartTime"],
                    () =>
                    {
                        var effect = PlayTriggerPrefab(prefab["Effect"], handPos);
                        var number = effect.GetComponentInChildren<TextMeshPro>(true);
                        
                        number.text = msg.Value.ToString();
                        // The number flies to the opponent's hand pivot. Otherwise its target is
                        // handPos itself, where it was spawned, so it stays in place.
                        number.transform.DOLocalMove(msg.IsOpponent ? oppHand.localPosition : handPos,
                            timing["EffectDuration"]);
                        number.gameObject.SetActive(true);
                    }
                );
                
                DOVirtualEx.DelayedCallFix(timing["ShootStartTime"],
                    () => PlayTriggerPrefab(prefab["Shoot"]));

                DOVirtualEx.DelayedCallFix(timing["CardEffectStartTime"],
                    () =>
                    {
                        
                        // One card effect per point of Value. A Value of 0 or less spawns none.
                        for (int i = 0; i < msg.Value; i++)
                        {
                            PlayTriggerPrefab(prefab["CardEffect"], msg.IsOpponent ? oppHand.position : handPos);
                        }
                    });
                
    
            }
#endif

            [Handler]
            void OnHandle(SilenceCharacterTriggerMessage msg)
            {
                var timing = msg.Trigger.TriggerTiming;
                var prefab = msg.Trigger.TriggerPrefab;

                DOVirtualEx.DelayedCallFix(timing["MaskStartTime"],
                    () => PlayTriggerPrefab(prefab["Mask"]));

                DOVirtualEx.DelayedCallFix(timing["ShakeStartTime"],
                    () => PlayTriggerPrefab(prefab["Shake"]));
            }

            [Handler]
            void OnHandle(ScorpionPoisonTriggerMessage msg)
            {
                var prefab = msg.Trigger.TriggerPrefab;

                foreach (var character in GetCharacterFromTargetSlots(msg.Targets))
                {
                    var obj = PlayTriggerPrefab(character, prefab["Poison"]);
                    
                    var container = obj.GetComponent<MainTextureTargetContainer>();
                    
                    // Prefabs without the container still play; they just keep their own textures.
                    if (container == null)
                        continue;
                    // The billboard sprite is loaded per character and assigned to every image
                    // target of the poison prefab.
                    var sprite = AssetBundleManager.LoadCardAsset<Sprite>(character.Card.Name, "billboard");
                    foreach (var imageTarget in container.ImageTargets)
                    {
                        imageTarget.sprite = sprite;
                    }
                }
            }

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls SquirrelGirlSummonSquirrelsTriggerMessage.TargetLeader/int.To/Dictionary<string, Ease>.ToEaseEnum, names of another presentation model (CheStyleEffectCamera shakes, message fields, step functions) that this code does not hold.
            [Handler]
            void OnHandle(SquirrelGirlSummonSquirrelsTriggerMessage msg)
            {
                var prefab = msg.Trigger.TriggerPrefab;
                var timing = msg.Trigger.TriggerTiming;
                var easing = msg.Trigger.TriggerEasing;
                
                // The shuffled multipliers 0, 1 and 2 give each pivot a delay of 0, d or 2d ×
                // EachSquirrelDelay in random order.
                var refDirectionLines = new List<float> { 0f, 1f, 2f };
                refDirectionLines.Shuffle();

                // Doubled vector from the first pivot to the target leader. Its x component shapes
                // the sideways arc of each attack path.
                var refVector = (msg.TargetLeader.transform.position -
                                 GetPivotPositionAt(msg.From.Character.BillboardTransform, prefab["Pivot1"])) * 2;
                
                foreach (var index in 0.To(refDirectionLines.Count - 1))
                {
                    // Pivot names are built from index + 1, so the prefab needs matching pivot
                    // children.
                    var currentPivotName = "Pivot" + (index + 1);
                    var seq = DOTween.Sequence();
                    
                    seq.AppendCallbackFix(() =>
                        {
                            PlayTriggerPrefab(msg.From.Character, prefab["Shoot"], (instance) =>
                            {
                                //교체한다.
                                instance.transform.GetChild(0).DOLocalPath(new Vector3[]
                                {
                                    new Vector3(0.03f, -0.05f, 0),
                                    new Vector3(0.044f, -0.012f, 0),
                                    new Vector3(0, 0, 1.264f),
                                }, timing["SquirrelDuration"], PathType.CatmullRom, PathMode.Ignore);
                            }, currentPivotName);
                        }
                    );

                    // Short fixed gap between the shot leaving the pivot and the attack appearing
                    // at the leader's slot.
                    DOTweenEx.AppendIntervalFix(seq, 0.1f);

                    seq.AppendCallbackFix(() =>
                        {
                            var instance = PlayTriggerPrefab(msg.TargetLeader.Slot, prefab["Attack"], a =>
                            {
                                var transform = a.transform.GetChild(0);

                                transform.DOLocalPath(new Vector3[]
                                    {
                                        new Vector3(0, 0.5f, -0.26f),
                                        new Vector3(refVector.x * 0.25f, 1),
                                        new Vector3(refVector.x * 0.5f, 0.5f, 0),
                                    }, timing["FirstVolleyDuration"],
                                    PathType.CatmullRom, PathMode.Ignore,-1,  null).SetEase(easing.ToEaseEnum());
                            });
                        }
                    );

                    // The delay is applied to the whole sequence, so shoot and attack shift
                    // together.
                    seq.SetDelay(timing["EachSquirrelDelay"] * refDirectionLines[index]);
                }
            }
#endif

            /// <summary>
            /// Plays a trigger prefab that names no slot: it is spawned under Root, where the
            /// prefab's own offset places it.
            /// </summary>
            GameObject PlayTriggerPrefab(TriggerPrefab prefab) => PlayTriggerPrefab(prefab, Root);

            /// <summary>
            /// Plays a trigger prefab under the given transform, as PlayTriggerPrefab does for a slot.
            /// </summary>
            GameObject PlayTriggerPrefab(TriggerPrefab prefab, Transform parent)
            {
                if (prefab.EffectType == EffectType.None || prefab.Prefab.IsNullOrEmpty())
                {
                    return null;
                }

                var obj = PlayOnceInternal(prefab.Prefab, parent, null, prefab.EffectType, prefab.EffectLocation);
                return obj == null ? null : ProcessColorVariation(obj, prefab);
            }
        }
    }
}
