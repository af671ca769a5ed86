using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Presentation;
using Melvezo;
using IxmeZa;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    using Sound;
    using Data;
using DG.Tweening;

    internal partial class TriggerShotModule : TriggerShotModuleBase
    {
        [Melvezo.Handler]
        void SpiderWebToCharacter(SpiderWebToCharacterMessage msg)
        {
            var fromBillboard = msg.From.Character.BillboardTransform;
            var hitData = msg.Trigger.HitData;
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            var preTime = 0f;
            // Each target gets its own sequence, all starting together; preTime is 0 and never
            // changes, so targets are not staggered.
            for (int i = 0; i < msg.Targets.Count; i++)
            {
                var seq = DOTween.Sequence();
                DOTweenEx.AppendIntervalFix(seq, preTime);

                var to = msg.Targets[i];
                // A slot with no character is skipped, but its sequence is already created and is
                // not added to the holder.
                if (to.Character == null) continue;

                var centerTransform = to.Character.CharacterCenterTransform;
                var character = to.Character;

                // Read inside the loop, so every target waits the same "Delay" before its web
                // fires.
                var delay = msg.PresentationData.FloatData["Delay"];
                DOTweenEx.AppendIntervalFix(seq, delay);

                DOTweenEx.AppendCallbackFix(seq, ()=>
                {
                    var projectile = ProjectileFactory.CreateProjectile(ProjectileType.Spiderweb, null, msg.PresentationData);
                    // Parented to the shooter's billboard, so the web follows the shooter if it
                    // moves during flight.
                    projectile.Transform.SetParent(fromBillboard);
                    // The target's center transform is read once here; the projectile does not
                    // track a target that moves after firing.
                    projectile.Fire(fromBillboard.position, centerTransform.position, () =>
                    {
                        PlayTriggerPrefab(to, prefab["Web"], null);
                        EffectTool.PlayOnce(prefab["WebHit"].Prefab, centerTransform, true, null, () =>
                        {
                        }, false);
                    });
                });
                
                Presentation.Holder.Add(seq);
            }
        }


        [Melvezo.Handler]
        void SpiderWebToSlot(SpiderWebToSlotMessage msg)
        {
            var fromBillboard = msg.From.Character.BillboardTransform;
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            // Unlike SpiderWebToCharacter, every slot is shot at once with no delay and empty
            // slots are not skipped.
            foreach (var slot in msg.Targets)
            {
                var projectile = ProjectileFactory.CreateProjectile(ProjectileType.Spiderweb, null, msg.PresentationData);
                projectile.Transform.SetParent(fromBillboard);
                projectile.Fire(fromBillboard.position, slot.transform.position, () =>
                {
                    PlayTriggerPrefab(slot, prefab["Web"], null);
                    EffectTool.PlayOnce(prefab["WebHit"].Prefab, slot.transform, true, null, () =>
                    {
                    }, false);
                });
            }
        }

        [Melvezo.Handler]
        void OnHandle(SpiderGwenTriggerMessage msg)
        {
            // Only the first target is used; an empty list throws here.
            var to = msg.Targets[0];
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;
            var easing = msg.Trigger.TriggerEasing;

            // 거미줄 이펙트
            var web = ZenviRen.CommonTools.EffectTool.PlayLoop(prefab["Web"].Prefab, Root);

            var movePivot = web.transform.FindChildByName("MovePivot");
            var webHit = movePivot.FindChildByName("Fx_Web");

            var webPos = GetPivotPositionAt(msg.From.Character.BillboardTransform, prefab["Pivot"]);
            web.transform.position = webPos;
            // Both roots start at the pivot, so the return tween below brings MovePivot back to
            // this same point.
            movePivot.transform.position = webPos;
            // Hidden until EffectStartTime so the loop effect is not seen before the sequence
            // reaches it.
            web.SetActive(false);
            
            var pivot = web.transform.FindChildByName("Pivot");
            pivot.transform.localPosition = Vector3.zero;

            // LensGlow 이펙트
            var lensGlow = movePivot.transform.FindChildByName("Fx_LensGlow");

            // ResourcesImage 이펙트
            var resource = movePivot.transform.FindChildByName("Fx_ResourcesImage");

            // The hit and glow parts appear only while the web is attached to the slot.
            webHit.SetActive(false);
            lensGlow.SetActive(false);

            // 이펙트 연출.
            var seq = DG.Tweening.DOTween.Sequence();
            IxmeZa.DOTweenEx.AppendIntervalFix(seq, timing["EffectStartTime"]);
            IxmeZa.DOTweenEx.AppendCallbackFix(seq, () =>
            {
                web.SetActive(true);
            });

            // Built now but runs only when the sequence reaches it, so the target position is read
            // at this point, not when the tween plays.
            Tweener webToSlot = movePivot.transform.DOMove(to.transform.position, timing["WebToSlotDuration"]);
            DG.Tweening.TweenSettingsExtensions.SetEase(webToSlot, easing["WebToSlotEasing"]);
            DG.Tweening.TweenSettingsExtensions.Append(seq, webToSlot);
            IxmeZa.DOTweenEx.AppendCallbackFix(seq, () =>
            {
                webHit.SetActive(true);
                lensGlow.SetActive(true);
            });

            IxmeZa.DOTweenEx.AppendIntervalFix(seq, timing["WebHoldDuration"]);
            // Moves back to web.transform.position, the start point set above, not to the
            // shooter's current position.
            Tweener m = movePivot.transform.DOMove(web.transform.position, timing["WebReturnDuration"]);
            DG.Tweening.TweenSettingsExtensions.SetEase(m, easing["WebReturnEasing"]);
            DG.Tweening.TweenSettingsExtensions.Append(seq, m);
            IxmeZa.DOTweenEx.AppendCallbackFix(seq, () =>
            {
                webHit.SetActive(false);
                lensGlow.SetActive(false);

                web.SetActive(false);
            });

            // This wait ends in an empty callback.
            IxmeZa.DOTweenEx.AppendIntervalFix(seq, timing["ShootResourceDelay"]);
            IxmeZa.DOTweenEx.AppendCallbackFix(seq, () =>
            {
            });
        }

        [Melvezo.Handler]
        void ThorThunder(ThorThunderMessage msg)
        {
            var fromSlot = msg.From;
            var toSlot = msg.Targets[0];
            var fromCharacter = fromSlot.Character;
            var toCharacter = toSlot.Character;
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;

            DOVirtualEx.DelayedCallFix(timing["ThorEffectStartTime"], () => PlayTriggerPrefab(fromSlot, prefab["ThorHammerBillboard"], null));
            DOVirtualEx.DelayedCallFix(timing["ThunderShootStartTime"], () => PlayTriggerPrefab(toSlot, prefab["Thunder"], null));
            DOVirtualEx.DelayedCallFix(timing["HitEffectStartTime"], () => PlayTriggerPrefab(toSlot, prefab["ShoutSlot"], null));
        }

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: ends the turn's action through NowTurn.EndAction, a turn object this presentation model does not hold (shots here end by duration).
        [Melvezo.Handler]
        void GravityMine(GravityMineMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            foreach (var slot in msg.Targets)
            {
                var character = slot.Character;
                if (character == null) continue;

                // FirstBoom goes under the character layer, not the slot; the radial blur is
                // attached to a named child of the spawned FirstBoom, so that child must exist in
                // the prefab.
                EffectTool.PlayOnce(prefab["FirstBoom"].Prefab, CharacterLayer.transform, true, (effect) =>
                {
                    {
                        var pivotName = prefab["RadialBlur"].Pivot;
                        var pivot = effect.FindChildByName(pivotName);

                        EffectTool.PlayOnce(prefab["RadialBlur"].Prefab, pivot, true, (radialEffect) =>
                        {
                        }, null, false);
                    }

                    // SecondBoom is started from FirstBoom's callback, so it plays only after
                    // FirstBoom has spawned.
                    EffectTool.PlayOnce(prefab["SecondBoom"].Prefab, slot.transform, false, null, null, false);
                }, null, false);

                PlayTriggerPrefab(slot, prefab["Mine"], null);
            }

            // Ends the current turn's action after StartDelay whether or not the mine effects have
            // finished.
            DOVirtualEx.DelayedCallFix(msg.StartDelay, NowTurn.EndAction);
        }
#endif

        [Melvezo.Handler]
        void SwapCharacterCoulson(CoulsonSwapMessage msg)
        {
            var fromCharacter = msg.From.Character;
            var timing = msg.Trigger.TriggerTiming;

            DOVirtualEx.DelayedCallFix(timing["NoiseStartTime"], () => PlayTriggerPrefab(msg.From, msg.Trigger.TriggerPrefab["Noise"], null));
            DOVirtualEx.DelayedCallFix(timing["CoulsonEffectStartTime"], () => PlayTriggerPrefab(msg.From, msg.Trigger.TriggerPrefab["DistortificationCoulson"], null));
            DOVirtualEx.DelayedCallFix(timing["SlotEffectStartTime"], () => PlayTriggerPrefab(msg.From, msg.Trigger.TriggerPrefab["DistortificationCoulsonSlot"], null));
        }

        [Melvezo.Handler]
        void CaptinAmericaThrowShield(CaptainAmericaTriggerMessage msg)
        {
            Character character = msg.From.Character;
            var timing = msg.Trigger.TriggerTiming;
            var easing = msg.Trigger.TriggerEasing;
            var prefab = msg.Trigger.TriggerPrefab;

            Image characterImage = character.Figure.Image;
            Sprite originalSprite = characterImage.sprite;
            // The shield is drawn as a separate object, so the billboard swaps to a card art
            // without the shield while it is thrown.
            Sprite noShieldImage = AssetBundleManager.LoadCardAsset<Sprite>(character.Card.Name, "billboard_noshield");

            var originalPos = GetPivotPositionAt(character, prefab["Pivot"]);
            characterImage.sprite = noShieldImage;
            // Used as Euler angles despite the name: the shield starts at this rotation, turns to
            // zero while in flight, and turns back on return.
            Vector3 shieldScale = new Vector3(-67.31f, -336.36f, 0);
            GameObject shield = EffectTool.PlayLoop(prefab["Shield"].Prefab, Root);
            shield.transform.position = originalPos;
            shield.transform.localEulerAngles = shieldScale;

            // This rotation runs on its own, not in seq, so it starts at once while seq handles
            // the moves.
            DG.Tweening.TweenSettingsExtensions.SetEase(shield.transform.DOLocalRotate(Vector3.zero, timing["RotationDuration"], RotateMode.Fast), easing["RotationEasing"]);

            ZenviRen.Sound.SoundModule.PlayTagSound(shield);

            var seq = DOTween.Sequence();
            Tweener exitTweener;
            // The shield visits targets in list order, one EachTargetDuration hop each, with hit
            // effects played on arrival at each.
            foreach (var target in msg.Targets)
            {
                var targetCharacter = target.Character;
                Tweener tweener = shield.transform.DOMove(target.transform.position, timing["EachTargetDuration"]).SetEase(easing["ShieldEase"]);
                seq.Append(tweener);

                IxmeZa.DOTweenEx.AppendCallbackFix(seq, () =>
                {
                    PlayTriggerPrefab(target, prefab["Hit"], null);
                    PlayTriggerPrefab(target, prefab["Defense"], null);
                    PlayTriggerPrefab(target, prefab["HitSound"], null);
                });
            }

            exitTweener = shield.transform.DOMove(originalPos, timing["ReturnToCapDuration"]).SetEase(easing["ReturnToCapEasing"]);

            DG.Tweening.TweenSettingsExtensions.Append(seq, exitTweener);
            // Joined so the return move and the turn back to the start rotation share the same
            // duration and easing.
            seq.Join(shield.transform.DOLocalRotate(shieldScale, timing["ReturnToCapDuration"]).SetEase(easing["ReturnToCapEasing"]));
            // Restores the billboard sprite and removes the shield only once it is back; killing
            // seq early leaves the no-shield sprite in place.
            IxmeZa.DOTweenEx.AppendCallbackFix(seq, () =>
            {
                characterImage.sprite = originalSprite;
                EffectTool.Despawn(shield, false);

            });

            Presentation.Holder.Add(seq);
        }

        [Melvezo.Handler]
        void NovaTriggerHandle(NovaRichardTriggerMessage msg)
        {
            var fromCharacter = msg.From.Character;
            var fromSlot = msg.From;
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DOVirtualEx.DelayedCallFix(timing["NovaEffectStartTime"], () =>
            {
                // The dummy tween calls its callback on every update over 0.1 seconds, so the Nova
                // effect may be played more than once.
                Presentation.Holder.Add(DOTween.TweenDummy(0.1f, (value) =>
                {
                    PlayTriggerPrefab(fromSlot, prefab["Nova"], null);
                }));
            });
            DOVirtualEx.DelayedCallFix(timing["BeamShootStartTime"], () => PlayTriggerPrefab(fromSlot, prefab["NovaBeam"], null));
            DOVirtualEx.DelayedCallFix(timing["ThirdTargetStartTime"], () => PlayTriggerPrefab(fromSlot, prefab["NovaDevastation"], null));
        }

        [Melvezo.Handler]
        void OnHandle(NightmareTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => PlayTriggerPrefab(msg.From, prefab["UserEffect"], null));
            DOVirtualEx.DelayedCallFix(timing["SlotEffectStartTime"], () => PlayTriggerPrefab(msg.From, prefab["LightNightMare"], null));
        }

        [Melvezo.Handler]
        void FrostGiantBerserkerHandle(FrostGiantBerserkerTriggerMessage msg)
        {
            var fromCharacter = msg.From.Character;
            var prefab = msg.Trigger.TriggerPrefab;

            // These delays come from the message, not from TriggerTiming.
            DOVirtualEx.DelayedCallFix(msg.SlashStartDelay, () => EffectTool.PlayOnce(prefab["Slash"].Prefab, Root));
            DOVirtualEx.DelayedCallFix(msg.HitEffectStartDelay, () => EffectTool.PlayOnce(prefab["Shout"].Prefab, Root));
        }

        [Melvezo.Handler]
        void ShockerHandle(ShockerTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var from = msg.From;
            var prefab = msg.Trigger.TriggerPrefab;

            DOVirtualEx.DelayedCallFix(timing["ShockerEffectStartTime"], () => PlayTriggerPrefab(from, prefab["Shocker"], null));

            // Only the first target is aimed at; an empty list throws here.
            var target = msg.Targets[0];
            // Both bolts use the ShootPivot position: A plays there under the shooter, B is
            // stretched from there to the target.
            DOVirtualEx.DelayedCallFix(timing["ShootStartTime"], () => CreateAtPivot("ShootPivot", prefab["ShootBoltA"].Prefab, from));
            DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () => ShootAtPivot("ShootPivot", prefab["ShootBoltB"].Prefab, from, target));
        }

        [Melvezo.Handler]
        void OnHandle(ElectroTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;

            DOVirtualEx.DelayedCallFix(timing["ShockerEffectStartTime"], () => PlayTriggerPrefab(msg.From, prefab["LightningStorm"], null));
            var target = msg.Targets[0];
            DOVirtualEx.DelayedCallFix(timing["ShootStartTime"], () => ShootAtPivot("LightningPivot", prefab["LightningStrike"].Prefab, msg.From, target));
            DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () => PlayTriggerPrefab(target, prefab["LightningHit"], null));
        }
        
        void CreateAtPivot(string pivotName, string prefabName, Slot start)
        {
            var charT = start.Character.BillboardTransform;
            // The pivot prefab is spawned only to read where it lands under the billboard, then
            // returned to the pool at once.
            var pivot = EffectPrefabPool.Spawn(pivotName, charT);
            var pos = pivot.transform.position;
            EffectPrefabPool.Despawn(pivot, true);
            var effect = EffectTool.PlayOnce(prefabName, charT, true, null, null, false);
            effect.transform.position = pos;
        }

        void ShootAtPivot(string pivotName, string prefabName, Slot start, Slot target)
        {
            var charT = start.Character.BillboardTransform;
            var rootT = Root;
            var pivot = EffectPrefabPool.Spawn(pivotName, charT);
            var pos = pivot.transform.position;
            EffectPrefabPool.Despawn(pivot, true);
            // Unlike CreateAtPivot, the bolt goes under Root so billboard movement or scale does
            // not bend it after it is placed.
            var effect = EffectTool.PlayOnce(prefabName, rootT, true, null, null, false);
            effect.transform.position = pos;

            var dis = target.transform.position - effect.transform.position;
            // Stretches the bolt so its Y scale equals the distance over one slot height: a target
            // 3 slot heights away gives a Y scale of 3, which assumes the prefab spans one slot
            // height at scale 1.
            var scl = dis.magnitude / Slot.GetSize().y;
            effect.transform.localScale = effect.transform.localScale.OverrideY(scl);
            effect.transform.LookAt(target.transform);
            // The effect points along its local Y, so tilting X by 90 after LookAt lays that axis
            // along the line to the target instead of facing it.
            effect.transform.localEulerAngles = effect.transform.localEulerAngles.OverrideX(90);
        }
    }
}
