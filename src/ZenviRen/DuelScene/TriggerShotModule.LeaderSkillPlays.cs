/*
 * Plays the on-screen presentation for several leader skills and character triggers inside the
 * partial TriggerShotModule class. Each Play method reads named prefabs, timings and easings from
 * m_TriggerPresentationData and hands delays and callbacks to MulticastAsync to schedule them. The
 * callbacks spawn effects through PlayTriggerPrefab or EffectPrefabPool, start damage reactions
 * with CharacterPlayDamaged, and fire shards with FireResourceToBoard. Every string key read from
 * these dictionaries must exist in the presentation data, because a missing key makes the indexer
 * throw KeyNotFoundException before any effect plays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;


namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 트리거 슛 모듈
    /// </summary>
    internal partial class TriggerShotModule : TriggerShotModuleBase
    {
        /// <summary>
        /// 스파이더맨 리더 스킬
        /// </summary>
        void PlaySpiderManLeaderSkill(SpiderManLeaderSkillTriggerMessage msg)
        {
            Dictionary<string, float> timing  = m_TriggerPresentationData.PresentationTiming.Data;
            Dictionary<string, TriggerPrefab> prefab = m_TriggerPresentationData.TriggerPrefab;

            // The web's end point is the world position of a bone found by scene path. If no
            // object is found, the null-conditional chain falls back to Vector3.zero, so the end
            // prefab and the shards start at the world origin.
            Vector3     handPos = GameObject.Find(AssetPathStore.Get("Duel/Present/Kubaaaaaa/Bone004"))?.transform.position ?? Vector3.zero;
            Dictionary<string, Ease> easing = m_TriggerPresentationData.PresentationTiming.Ease;

            // Only when PreOrPostActivePlayer accepts the leader does the full web sequence play.
            // Otherwise the method skips all effects and fires the shards straight from handPos.
            if (PreOrPostActivePlayer(msg.MyLeader))
            {
                // Each of the four side-dependent transforms compares the local player with the
                // leader's owner, so the web always travels from the caster's side.
                Transform   movePivot   = GamePlayData.MyPlayer == msg.MyLeader.Owner ? m_MyMoveObject : m_EnemyMoveObject;
                // For both the local player and the enemy the world position is used, which is
                // what DOMove below expects.
                Vector3     targetPos   = GamePlayData.MyPlayer == msg.MyLeader.Owner ? m_WebTarget.position : m_WebEnemyTarget.position;
                Transform   dust        = GamePlayData.MyPlayer == msg.MyLeader.Owner ? m_WebDust : m_WebEnemyDust;
                Transform   webHit      = GamePlayData.MyPlayer == msg.MyLeader.Owner ? m_WebHit : m_WebEnemyHit;

                // The web screen is spawned first and the web inside its callback, so both pooled
                // objects exist before the timeline starts. Both are hidden at once so that
                // MulticastAsync decides when they appear.
                EffectPrefabPool.Spawn(prefab["WebScreen"].Prefab, m_WebScreenPivot.position).Then(webScreen =>
                {
                    webScreen.SetActive(false);

                    EffectPrefabPool.Spawn(prefab["Web"].Prefab, movePivot).Then(web => 
                    {
                        web.SetActive(false);

                        // This runs after the shoot delay. It returns the screen to the pool,
                        // shows dust and the hit marker, and tweens the pivot back to its local
                        // origin. The web goes back to the pool only when that tween completes, so
                        // it stays visible while it retracts.
                        Action onReturn = () =>
                        {
                            EffectPrefabPool.Despawn(webScreen);

                            dust.SetActive(true);
                            webHit.SetActive(true);

                            var tweener = movePivot.DOLocalMove(Vector3.zero, timing["WebReturnDuration"]);
                            tweener.SetEase(easing["WebReturnEasing"]);
                            
                            tweener.OnComplete(() => { EffectPrefabPool.Despawn(web); });

                            // The end prefab is moved onto the cached bone position after it
                            // spawns, not onto the leader slot.
                            GameObject hand = PlayTriggerPrefab(msg.MyLeader, prefab["End"]);
                            hand.transform.position = handPos;
                        };

                        // The shards are fired from the same bone position as the end prefab, so
                        // they appear to leave the hand.
                        Action onHit = () =>
                        {
                            FireResourceToBoard(msg.SetResource, msg.MyLeader.PlayerNo, handPos);
                        };

                        // The arguments run: WebAppearDelay, show the screen, WebAppearDelay
                        // again, show and shoot the web, then a wait equal to WebShootDuration.
                        // That wait matches the tween length below, so the return starts once the
                        // web has reached its target. onReturn and onHit follow with no delay
                        // between them.
                        MulticastAsync
                        (
                            timing["WebAppearDelay"],
                            () => webScreen.SetActive(true),
                            timing["WebAppearDelay"],
                            () =>
                            {
                                web.SetActive(true);
                                
                                // DOMove works in world space because targetPos is a world
                                // position. The return tween in onReturn uses DOLocalMove to zero
                                // instead, which puts the pivot back at its parent's origin.
                                var tweener = movePivot.DOMove(targetPos, timing["WebShootDuration"]);
                                tweener.SetEase(easing["WebShootEasing"]);
                            },
                            timing["WebShootDuration"],
                            onReturn,
                            onHit
                        );
                    });
                });
                // Without this return the shards would be fired a second time by the fallback call
                // below, on top of the one inside onHit.
                return;
            }

            FireResourceToBoard(msg.SetResource, msg.MyLeader.PlayerNo, handPos);
        }

        /// <summary>
        /// 천둥의 신 도르(훔쳐주스) 리더 스킬
        /// </summary>
        void PlayThorLeaderSkill(ThorLeaderSkillTriggerMessage msg)
        {
            float hitDelay = m_TriggerPresentationData.PresentationTiming.Data["HitDelay"];
            float totalDuration = m_TriggerPresentationData.PresentationTiming.Data["TotalDuration"];
            Dictionary<string, TriggerPrefab> prefab = m_TriggerPresentationData.TriggerPrefab;

            // The first step has a zero delay and no action. After hitDelay every target gets a
            // thunder effect and a damage reaction together. The trailing delay is totalDuration
            // minus hitDelay, so the delays passed add up to TotalDuration. For example, 0.5 and 2
            // give a trailing wait of 1.5. With an empty Targets list only the waits remain.
            MulticastAsync
            (
                    0f,
                    null,
                    hitDelay,
                    () =>
                    {
                        foreach (Slot slot in msg.Targets)
                        {
                            PlayTriggerPrefab(slot, prefab["Thunder"]);
                            CharacterPlayDamaged(slot.Character, msg.Trigger.HitData);
                        }
                    },
                    totalDuration-hitDelay
            );
        }

        /// <summary>
        /// 타노스 리더 스킬
        /// </summary>
        void PlayThanosLeaderSkill(ThanosLeaderSkillTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = m_TriggerPresentationData.TriggerPrefab;
            float hitDelay = m_TriggerPresentationData.PresentationTiming.Data["HitDelay"];
            float totalDuration = m_TriggerPresentationData.PresentationTiming.Data["TotalDuration"];
            
            // hitDelay is passed twice: the Attack effects wait one hitDelay and the damage waits
            // a second one. With the trailing totalDuration - hitDelay, the delays passed add up
            // to TotalDuration + hitDelay, for example 2.5 for 0.5 and 2.
            MulticastAsync
            (
                    0f,
                    () => PlayTriggerPrefab(msg.Leader, prefab["Start"]),
                    hitDelay,
                    () =>
                    {
                        foreach (Slot slot in msg.Targets)
                        {
                            PlayTriggerPrefab(slot, prefab["Attack"]);
                        }
                    },
                    hitDelay,
                    () =>
                    {
                        foreach (Slot slot in msg.Targets)
                        {
                            CharacterPlayDamaged(slot.Character, msg.Trigger.HitData);
                        }
                    },
                    totalDuration-hitDelay
            );
        }
        
        /// <summary>
        /// 이벤트 제작 : 원한 웹툰 작가 리더 스킬
        /// </summary>
        void PlayBlackMambaTrigger(BlackMambaTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = m_TriggerPresentationData.TriggerPrefab;
            float hitDelay = m_TriggerPresentationData.PresentationTiming.Data["HitDelay"];
            float totalDuration = m_TriggerPresentationData.PresentationTiming.Data["TotalDuration"];

            // The pivot position is taken when the method is called, from the caster's pose at
            // that moment. It is not taken when the Start effect later spawns.
            Vector3 pivotPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);

            MulticastAsync
            (
                    0f,
                    () =>
                    {
                        // The Start effect is spawned on the caster's slot and then moved onto the
                        // precomputed pivot point.
                        GameObject pivot = PlayTriggerPrefab(msg.From, prefab["Start"]);
                        pivot.transform.position = pivotPos;
                    },
                    hitDelay,
                    () =>
                    {
                        // This path only applies Debuff effects to the targets. It plays no damage
                        // reaction.
                        foreach (Slot slot in msg.Targets)
                        {
                            PlayTriggerPrefab(slot, prefab["Debuff"]);
                        }
                    },
                    totalDuration-hitDelay
            );
        }

        /// <summary>
        /// BlackPanther 리더스킬
        /// </summary>
        void PlayBlackPantherLeaderSkill(BlackPantherLeaderSkillTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = m_TriggerPresentationData.TriggerPrefab;
            float hitDelay = m_TriggerPresentationData.PresentationTiming.Data["HitDelay"];
            float totalDuration = m_TriggerPresentationData.PresentationTiming.Data["TotalDuration"];

            // The timeline matches Thor's, except that a Start effect plays on the leader at time
            // zero before the hits.
            MulticastAsync
            (
                    0f,
                    () => PlayTriggerPrefab(msg.Leader, prefab["Start"]),
                    hitDelay,
                    () =>
                    {
                        foreach (Slot slot in msg.Targets)
                        {
                            PlayTriggerPrefab(slot, prefab["Hit"]);
                            CharacterPlayDamaged(slot.Character, msg.Trigger.HitData);
                        }
                    },
                    totalDuration-hitDelay
            );
        }

        /// <summary>
        /// 아이언맨 리더 스킬
        /// </summary>
        void PlayIronmanLeaderSkill(IronManLeaderSkillTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = m_TriggerPresentationData.TriggerPrefab;

            // 샤드 연출 전에 UI연출이 끊어지는 현상이 있어, 1프레임 대기 
            //  (연출이 들어는 갔으나, Image 에 Sprite 타입의 밉맵 변경이 제대로 안되는 상황이었음.)
            Wait(1).Then(() =>
            {
                foreach (Slot slot in msg.Targets)
                {
                    // The spawned Resource prefab must contain children named Current and Next
                    // that carry MainTextureTargetContainer. If either is missing, that half of
                    // the swap is skipped.
                    var resourcePositionPivot = PlayTriggerPrefab(slot, prefab["Resource"]);

                    MainTextureTargetContainer prevContainer = resourcePositionPivot.FindChildByName<MainTextureTargetContainer>("Current");
            
                    MainTextureTargetContainer nextContainer = resourcePositionPivot.FindChildByName<MainTextureTargetContainer>("Next");

                    // The slot's icons are named ResourcesImage followed by a shard count. The
                    // current count selects the current icon and the next count selects the next
                    // one.
                    int shardCount = slot.ShardCount;
                    
                    if (prevContainer != null)
                    {   
                        Image prevResIcon = slot.transform.FindChildByName<Image>($"ResourcesImage{shardCount}");
                        if (prevResIcon != null)
                        {
                            prevContainer.Apply(prevResIcon.sprite);
                        }
                    }

                    // The next count is capped at 3. From 1 the Next container shows
                    // ResourcesImage2. At 3 it stays 3, so Current and Next show the same sprite.
                    if (shardCount + 1 <= 3)
                    {
                        shardCount = shardCount + 1;
                    }
                    
                    if (nextContainer != null)
                    {
                        Image nextResIcon = slot.transform.FindChildByName<Image>($"ResourcesImage{shardCount}");
                        if (nextResIcon != null)
                        {
                            nextContainer.Apply(nextResIcon.sprite);
                        }
                    }
                }
            });
        }
        
        /// <summary>
        /// 닥터 스트레인지 조각 획득 연출
        /// </summary>
        IEnumerator PlayResource(TriggerPresentationData trigger)
        {
            // This coroutine waits until a PlayReuseableCardPresentation message arrives and takes
            // its placement from that message. It uses the passed trigger data, not
            // m_TriggerPresentationData.
            var signal = WaitFor.Message<PlayReuseableCardPresentation>(null);
            yield return signal;

            PlayReuseableCardPresentation param = signal.Message;
            Dictionary<string, TriggerPrefab> prefab = trigger.TriggerPrefab;

            // The Card prefab is parented under the message's target transform. GetOrAddComponent
            // gives it a RectTransform even if the prefab lacks one, so the anchored position and
            // scale can be set.
            GameObject resourcePositionPivot = EffectTool.PlayOnce(prefab["Card"].Prefab, param.TargetTransform, true);
            RectTransform rt                 = resourcePositionPivot.GetOrAddComponent<RectTransform>();
            rt.anchoredPosition = param.CardPosition;
            rt.localScale       = param.CardScale;
        }

        /// <summary>
        /// 레이더 슬라이스 - 빛의 검 기술 ('코르부스의 운석')
        /// </summary>
        void PlayCorvusTrigger(CorvusTriggerMessage msg)
        {
            Dictionary<string, ZenviRen.Data.TriggerPrefab> prefab = m_TriggerPresentationData.TriggerPrefab;
            Dictionary<string, float> timing = m_TriggerPresentationData.PresentationTiming.Data;
            var fromCharater = msg.From.Character;

            MulticastAsync
            (
                    0f,
                    () =>
                    {
                        // The Start effect gets the caster's billboard image only when it carries
                        // a MainTextureTargetContainer. Start2 plays alongside it either way.
                        GameObject fromCharaterFX = PlayTriggerPrefab(msg.From, prefab["Start"]);
                        MainTextureTargetContainer container = fromCharaterFX.GetComponent<MainTextureTargetContainer>();
                        if (container != null)
                        {
                            container.ApplyBillboardImage(msg.From.Character);
                        }

                        PlayTriggerPrefab(msg.From, prefab["Start2"]);
                    },
                    timing["ShakeDelay"],
                    () =>
                    {
                        PlayTriggerPrefab(msg.From, prefab["Swipe"]);

                        // The caster shakes with duration, strength and vibrato taken from data;
                        // vibrato is rounded because the timing table stores floats. The fixed
                        // arguments are randomness 90, no snapping and fade out enabled.
                        fromCharater.transform.DOShakePosition(timing["ShakeDuration"],
                            timing["ShakeStrength"],
                            Mathf.RoundToInt(timing["ShakeVibrato"]),
                            90,
                            false,
                            true
                        );
                    },
                    () =>
                    {
                        // The hits are staggered through a DOTween sequence rather than
                        // MulticastAsync. Each target adds a callback followed by a HitDelay
                        // interval. For three targets with HitDelay 0.2, the hits land 0, 0.2 and
                        // 0.4 seconds after the sequence starts.
                        var sequence = DOTween.Sequence();
                        foreach (Slot slot in msg.Targets)
                        {
                            // The character is read here, when the sequence is built, so the
                            // callback later damages this captured reference.
                            var character = slot.Character;

                            sequence.AppendCallbackFix(() =>
                            {
                                PlayTriggerPrefab(slot, prefab["Hit"]);
                                CharacterPlayDamaged(character, msg.Trigger.HitData);
                            });

                            sequence.AppendIntervalFix(timing["HitDelay"]);
                        }
                    },
                    timing["TotalDelay"] - timing["HitDelay"]
            );
        }
        
        /// <summary>
        /// 데이마 리더 스킬
        /// </summary>
        /// <param name="msg"></param>
        void PlayEbonyMawSlienceTrigger(EbonyMawSlienceTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = m_TriggerPresentationData.TriggerPrefab;

            MulticastAsync
            (
                0f,
                () =>
                {
                    // Unlike the BlackMamba trigger, the pivot position is computed inside the
                    // callback, so it uses the caster's pose when the step runs.
                    Vector3 pivotPos = GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);

                    GameObject pivot = PlayTriggerPrefab(msg.From, prefab["Start"]);
                    pivot.transform.position = pivotPos;
                },
                () => 
                {
                    foreach (Slot slot in msg.Targets)
                    {
                        PlayTriggerPrefab(slot, prefab["Debuff"]);
                    }
                }
            );
        }
        
        /// <summary>
        /// 블랙 돌프 - 이벤트용 트리거
        /// </summary>
        /// <param name="msg"></param>
        void PlayBlackDwarfEvent(BlackDwarfTriggerMessage msg)
        {
            // The target's slot resource decides whether anything plays at all. Any option other
            // than Effect_Hand leaves this trigger with no visual.
            var resource = msg.TargetSlot.Character.GetSlotResource();
            
            Dictionary<string, TriggerPrefab> prefab = m_TriggerPresentationData.TriggerPrefab;

            if (resource.ResOption == ResourceSelectOption.Effect_Hand)
            {
                MulticastAsync
                (
                    0f,
                    () =>
                    {
                        // These are the same Start and Start2 steps as the Corvus trigger, with
                        // the caster's billboard applied when the container exists.
                        GameObject fromCharaterFX = PlayTriggerPrefab(msg.From, prefab["Start"]);
                        MainTextureTargetContainer container = fromCharaterFX.GetComponent<MainTextureTargetContainer>();
                        if (container != null)
                        {
                            container.ApplyBillboardImage(msg.From.Character);
                        }

                        PlayTriggerPrefab(msg.From, prefab["Start2"]);

                    }
                );
                
            }
        }
        
        /// <summary>
        /// 닥터 스트레인지 트리거 연출 (타겟에게 2초동안 연속 마법공격(샤드연출X))
        /// </summary>
        void PlayDoctorStrangeTrigger(DoctorStrangeTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = m_TriggerPresentationData.TriggerPrefab;

            // All effects are spawned at the caster but created again for each target, so n
            // targets produce n copies of every effect. Only each copy's DamageHit is aimed at its
            // target.
            foreach (Slot slot in msg.Targets)
            {
                PlayTriggerPrefab(msg.From, prefab["Use"]);

                GameObject strange = PlayTriggerPrefab(msg.From, prefab["Strange"]);
                var strangeHit = strange.GetComponentInChildren<DamageHit>();
                // PlayHitEffect receives the target character's transform, which sends each copy's
                // hit to that target.
                strangeHit.PlayHitEffect(slot.Character.transform);

                GameObject mahtMulti = PlayTriggerPrefab(msg.From, prefab["MahtMulti"]);
                var mahtMultiHit = mahtMulti.GetComponentInChildren<DamageHit>();
                mahtMultiHit.PlayHitEffect(slot.Character.transform);

                GameObject sliceFront = PlayTriggerPrefab(msg.From, prefab["MahtMultiSliceFront"]);
                var sliceFrontHit = sliceFront.GetComponentInChildren<DamageHit>();
                sliceFrontHit.PlayHitEffect(slot.Character.transform);
            }
        }
        
        /// <summary>
        /// Plays the LeiKung trigger: a Start effect at an offset point near the caster, then a
        /// firearm projectile from that point to every target that still has a character. Damage
        /// and the Hit effect run when each projectile arrives, not at a fixed time.
        /// </summary>
        void PlayLeiKungTrigger(LeiKungTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = m_TriggerPresentationData.TriggerPrefab;
            float hitDelay = m_TriggerPresentationData.PresentationTiming.Data["HitDelay"];
            float totalDuration = m_TriggerPresentationData.PresentationTiming.Data["TotalDuration"];
            
            
            // The start point is computed once and shared by the Start effect and every
            // projectile, so each shot leaves from the same place.
            Vector3 startPos = msg.From.Character.transform.position.Rotate(new Vector3(0f, 3f, -2f));

            MulticastAsync
            (
                0f,
                () =>
                {
                    GameObject from = PlayTriggerPrefab(msg.From, prefab["Start"]);
                    from.transform.position = startPos;
                },
                hitDelay,
                () =>
                {
                    foreach (Slot slot in msg.Targets)
                    {
                        // Empty slots are skipped so no projectile is fired at a missing
                        // character.
                        if (slot.Character == null)
                            continue;

                        Vector3 target                 = slot.Character.CharacterCenterTransform.position;
                        // Each target gets a new projectile built from the trigger's current
                        // projectile data and prefab.
                        ProjectileBaseData projectData = msg.Trigger.ProjectileData.CurrentProjectileData;

                        BaseProjectile projectile = ProjectileFactory.CreateProjectile(
                            ProjectileType.Firearm, 
                            projectData.ProjectilePrefab, 
                            projectData);

                        // The arrival callback reads slot.Character again when it runs, so the
                        // damage goes to whatever character the slot holds on impact.
                        projectile.Fire
                        (
                                startPos,
                                target,
                                () =>
                                {
                                    CharacterPlayDamaged(slot.Character, msg.Trigger.HitData);
                                    PlayTriggerPrefab(slot, prefab["Hit"]);
                                }
                        );
                    }
                },
                totalDuration-hitDelay
            );
        }
    }
}
