/*
 * Turns resolved trigger messages into duel visuals by overriding OnView once per message type,
 * each spawning effects, shakes, projectiles and damage reactions on the source and targets. Every
 * handler reads per-trigger prefab, timing and easing tables from MonsterXmlData by the trigger's
 * Guid and indexes them with fixed string keys such as "Start" or "Hit". Nothing is returned: most
 * visible work is deferred through DOTween sequences, delayed calls, tween completion callbacks or
 * projectile arrival callbacks, so damage often lands after OnView has returned. Some handlers use
 * the shared members fromCharacter, fromLeader and Root instead of the message's own From.
 */
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 觸發展示，射擊行為
    /// </summary>
    internal partial class TriggerShotModule : TriggerShotModuleBase
    {
        public override void OnView(GreenGoblinNormanOsbornTriggerMessage msg)
        {
            var timing = MonsterXmlData.Instance.GetTimings(msg.Trigger.Guid);
            // Only built here; Fire invokes it when the bomb reaches CenterTarget, so the centre
            // is hit on arrival and the splash comes HitDelay seconds after that.
            var onArriveBomb = new System.Action(() =>
            {
                EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Pumpkindelivery_Boom", msg.CenterTarget.transform.position);
                CharacterPlayDamaged(msg.CenterTarget.Character, msg.Trigger.HitData);

                IxmeZa.DOVirtualEx.DelayedCallFix(timing["HitDelay"], () =>
                {
                    // Every entry in Targets gets its own explosion and damage, independent of the
                    // centre hit above.
                    foreach (var target in msg.Targets)
                    {
                        var character = target.Character;
                        CharacterPlayDamaged(character, msg.Trigger.HitData);

                        EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Pumpkindelivery_Boom", target.transform.position);
                    }
                });
            });

            var from = msg.From;

            var bomb = ProjectileFactory.CreateProjectile(ProjectileType.Bomb);
            bomb.Fire(from.transform.position, msg.CenterTarget.transform.position, onArriveBomb);
        }

        public override void OnView(BlackBoltTriggerMessage msg)
        {
            var prefab = MonsterXmlData.Instance.GetPrefab(msg.Trigger.Guid);
            PlayTriggerPrefab(msg.From.Character, prefab["Start"]);

            // The attack effect spawns under msg.From.transform, gets local scale one there, then
            // moves under Root with Unity's default of keeping world position, rotation and scale.
            var effect = EffectTool.PlayOnce(prefab["Attack"].Prefab, msg.From.transform);
            effect.transform.localScale = Vector3.one;
            effect.transform.SetParent(Root);

            // All targets react in the same frame; there is no per-target delay.
            foreach (var target in GetCharacterFromTargetSlots(msg.Targets))
            {
                CharacterPlayDamaged(target, msg.Trigger.HitData);
                EffectTool.PlayOnce("Prefabs/FX/Eff_Hit", target.BillboardTransform);
            }
        }

        public override void OnView(UmarTriggerMessage msg)
        {
            var prefab = MonsterXmlData.Instance.GetPrefab(msg.Trigger.Guid);
            var timing = MonsterXmlData.Instance.GetTimings(msg.Trigger.Guid);

            // Plays on the shared fromCharacter rather than msg.From.
            EffectTool.PlayOnce(prefab["Start"].Prefab, fromCharacter.BillboardTransform);

            // This sequence and damageSeq below both rely on DOTween's default auto-play and use
            // the same per-target interval, so the hit prefab and the damage for target i both
            // fire at i times EachTargetDelay; with three targets and 0.2 that is 0, 0.2 and 0.4
            // seconds.
            var seq = DOTween.Sequence();

            foreach (var target in msg.Targets)
            {
                // A foreach variable is fresh on each iteration in C#, so each callback keeps its
                // own target.
                seq.AppendCallbackFix(() =>
                {
                    PlayTriggerPrefab(target, prefab["Hit"]);
                });

                seq.AppendIntervalFix(timing["EachTargetDelay"]);
            }

            var damageSeq = DOTween.Sequence();

            foreach (var target in msg.Targets)
            {
                damageSeq.AppendCallbackFix(() =>
                {
                    CharacterPlayDamaged(target.Character, msg.Trigger.HitData);
                });

                damageSeq.AppendIntervalFix(timing["EachTargetDelay"]);
            }
        }

        public override void OnView(FandralTriggerMessage msg)
        {
            var prefab = MonsterXmlData.Instance.GetPrefab(msg.Trigger.Guid);
            var timing = MonsterXmlData.Instance.GetTimings(msg.Trigger.Guid);

            foreach (var slot in msg.Targets)
            {
                var character = slot.Character;

                EffectFactory.Frenzy(character.BillboardTransform, character.Card.Name);
                EffectTool.PlayOnce(prefab["Slot"].Prefab, slot.transform);

                // ShakeVibrato is stored as a float and rounded to the int DOShakePosition needs,
                // so 9.6 becomes 10.
                character.FigureTransform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], Mathf.RoundToInt(timing["ShakeVibrato"]));
            }
        }

        /// <summary>
        /// 赫拉。
        /// </summary>
        public override void OnView(HelaTriggerMessage msg)
        {
            var prefab = MonsterXmlData.Instance.GetPrefab(msg.Trigger.Guid);

            // The start prefab is spawned normally and then moved to the pivot derived from the
            // source billboard and the "Pivot" entry.
            Vector3 pivot = GetPivotPositionAt(msg.From.Character.BillboardTransform, prefab["Pivot"]);
            var start = PlayTriggerPrefab(msg.From, prefab["Start"]);
            start.transform.position = pivot;

            // Every Attack effect is spawned before any Hit effect or damage, though both loops
            // still run in the same frame.
            foreach (var leader in msg.LeaderTargets)
            {
                EffectTool.PlayOnce(prefab["Attack"].Prefab, leader.FigureTransform);
            }

            foreach (var leader in msg.LeaderTargets)
            {
                EffectTool.PlayOnce(prefab["Hit"].Prefab, leader.FigureTransform);

                // Leaders take PlayDamaged directly, so no HitData or hit prefab reaches them,
                // unlike CharacterPlayDamaged elsewhere.
                leader.PlayDamaged(string.Empty, false, false);
            }
        }

        public override void OnView(GhostRiderTriggerMessage msg)
        {
            var prefab = MonsterXmlData.Instance.GetPrefab(msg.Trigger.Guid);
            var timing = MonsterXmlData.Instance.GetTimings(msg.Trigger.Guid);

            var hitData = msg.Trigger.HitData;

            var firefield = EffectTool.PlayOnce(prefab["Firefield"].Prefab, msg.OriginSlot.transform, true, null, null, false);
            var firewall = EffectTool.PlayOnce(prefab["Firewall"].Prefab, msg.OriginSlot.transform, true, null, null, false);
            // Reverse turns both effects 180 degrees about Z so they face the other way.
            if (msg.Reverse)
            {
                firefield.transform.localEulerAngles = firefield.transform.localEulerAngles.OverrideZ(180);
                firewall.transform.localEulerAngles = firewall.transform.localEulerAngles.OverrideZ(180);
            }
            firewall.transform.localScale = Vector3.one;
            // Only the firewall is moved under Root; the firefield stays under the origin slot.
            firewall.transform.SetParent(Root);

            foreach (var slot in msg.Targets)
            {
                // The delay grows with row distance from the origin: with HitGap 0.15, origin row
                // 2 and target row 5 it is 0.45 seconds, and a target on the origin row is hit at
                // once. Abs makes rows on either side wait the same.
                var hitInterval = timing["HitGap"] * Mathf.Abs(slot.Row - msg.OriginSlot.Row);

                IxmeZa.DOVirtualEx.DelayedCallFix(hitInterval, () =>
                {
                    CharacterPlayDamaged(slot.Character, hitData, prefab["Hit"]);
                });
            }
        }

        public override void OnView(AntManTriggerMessage msg)
        {
            var prefab = MonsterXmlData.Instance.GetPrefab(msg.Trigger.Guid);
            var timing = MonsterXmlData.Instance.GetTimings(msg.Trigger.Guid);

            var duration = timing["Duration"];
            var strength = timing["Strength"];
            // The cast truncates rather than rounds, so a Vibrato of 9.6 becomes 9.
            var vibrato = (int)timing["Vibrato"];

            var hitData = msg.Trigger.HitData;

            var imageTransform = fromCharacter.FigureImageTransform;
            var name = msg.From.Character.Card.Name;

            // Declared before assignment so the callbacks below can test and despawn them.
            GameObject scaleUp = null;
            GameObject scaleDown = null;

            // First phase: the looping grow effect plays while the figure image shows the
            // "character" sprite masked by LeaderAlpha and shakes.
            scaleUp = EffectTool.PlayLoop(prefab["ScaleUp"].Prefab, fromCharacter.FigureTransform);
            var image = imageTransform.GetComponent<Image>();
            var imageMask_sp = IxmeZa.BundleResources.Load<Sprite>("Images/Battlefield/LeaderAlpha");
            image.sprite = AssetBundleManager.LoadCardAsset<Sprite>(name, "character");
            //設置遮罩
            image.material.SetTexture("_MaskTex", imageMask_sp.texture);

            // Assigning onComplete replaces any earlier callback; the second phase starts only
            // after the first shake ends. The extra arguments are randomness 90, no snapping and
            // fade-out on.
            imageTransform.DOShakePosition(duration, strength, vibrato, 90, false, true).onComplete = () =>
            {
                if (scaleUp != null)
                    EffectPrefabPool.Despawn(scaleUp);

                // Second phase: the source and every target shake together, and each target takes
                // damage and its hit prefab at once.
                msg.From.transform.DOShakePosition(duration, strength, vibrato, 90, false, true);
                PlayTriggerPrefab(msg.From, prefab["Attack"]);

                foreach (var slot in msg.Targets)
                {
                    slot.transform.DOShakePosition(duration, strength, vibrato, 90, false, true);

                    CharacterPlayDamaged(slot.Character, hitData);
                    PlayTriggerPrefab(slot, prefab["Hit"]);
                }

                scaleDown = EffectTool.PlayLoop(prefab["ScaleDown"].Prefab, fromCharacter.FigureTransform);
                imageTransform.DOShakePosition(duration, strength, vibrato, 90, false, true);
                // The image returns to the "billboard" sprite, and clearing _MaskTex drops the
                // LeaderAlpha mask set in the first phase.
                SpriteMask_Shader_SC.SetTarget(imageTransform);
                var billboardImage = imageTransform.GetComponent<Image>();
                billboardImage.sprite = AssetBundleManager.LoadCardAsset<Sprite>(name, "billboard");
                //設置遮罩
                billboardImage.material.SetTexture("_MaskTex", null);

                // The shrink loop is despawned once the second shake has had time to finish.
                IxmeZa.DOVirtualEx.DelayedCallFix(duration, () =>
                {
                    if (scaleDown != null)
                        EffectPrefabPool.Despawn(scaleDown);
                });
            };
        }

        public override void OnView(WaspTriggerMessage msg)
        {
            var prefab = MonsterXmlData.Instance.GetPrefab(msg.Trigger.Guid);
            var timing = MonsterXmlData.Instance.GetTimings(msg.Trigger.Guid);
            var easing = MonsterXmlData.Instance.GetEasings(msg.Trigger.Guid);

            var originalPosition = fromLeader.CharacterBossTransform.position;
            var originalScale = fromLeader.CharacterBossTransform.localScale;

            // The leader's boss transform shrinks to zero once per call, before the loop.
            fromLeader.CharacterBossTransform.DOScale(0, timing["LeaderScaleDuration"]);

            foreach (var target in msg.Targets)
            {
                var character = target.Character;

                // Dark targets are skipped entirely: no shrink, no effects, no damage.
                if (character.Card.ElementAttr == Element.Dark)
                    continue;

                character.CharacterBossTransform.DOScale(0, timing["TargetScaleDuration"]);

                PlayTriggerPrefab(target, prefab["Inside"]);

                // The nested steps run through Call on the returned object; they set the figure
                // image to a tenth of its size and play ScaleDown a second time.
                PlayTriggerPrefab(character, prefab["ScaleDown"]).Call(() =>
                {
                    character.FigureImageTransform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                    PlayTriggerPrefab(character, prefab["ScaleDown"]);
                });

                PlayTriggerPrefab(fromLeader, prefab["Attackup"]).Call(() =>
                {
                    PlayTriggerPrefab(fromLeader, prefab["Aura"]);

                    PlayTriggerPrefab(fromLeader, prefab["Appear"]).Call(() =>
                    {
                        // The idle effect loops for LoopDuration, passed in through EffectAgent.
                        PlayTriggerPrefab(fromLeader, prefab["Idle"], new EffectAgent
                        {
                            loop = true,
                            duration = timing["LoopDuration"],
                        });
                    });

                    // The target's figure moves to its own centre with the configured easing and
                    // is hidden once the move finishes.
                    character.FigureTransform.DOMove(target.Character.CharacterCenterTransform.position, timing["InDuration"]).SetEase(easing["InEasing"]).OnComplete(() =>
                    {
                        character.FigureImageTransform.gameObject.SetActive(false);
                    });

                    PlayTriggerPrefab(target, prefab["Attack"]);
                    PlayTriggerPrefab(target, prefab["Damaged"]);
                    CharacterPlayDamaged(target.Character, msg.Trigger.HitData, prefab["Hit"]);
                });

                // Runs inside the loop after the Dark check, so the leader image is switched once
                // per non-Dark target and never when every target is Dark.
                fromLeader.MultiCharacterImageSwitch(msg.From.Character.Card.IsStory, fromLeader.FigureTransform, AssetBundleManager.LoadCardAsset<Sprite>(msg.From.Character.Card.Name, "leader"));
            }
        }
    }
}
