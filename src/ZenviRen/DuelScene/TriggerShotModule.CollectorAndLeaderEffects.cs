using EvtaRel;
using Melvezo;
using System.Runtime.CompilerServices;
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using IxmeZa;

namespace ZenviRen.DuelScene
{
    internal partial class TriggerShotModule : TriggerShotModuleBase
    {
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: written against another presentation object model (SlotComponent, SpecialSprite, DOSequenceEx, isDestroyed, ...).
        [Handler]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnHandle(TheCollectorTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            var hud = msg.BattlefieldBoard;
            // The icon prefab is chosen by side: UiMy for the local player, UiOpponent otherwise.
            var iconEffect = msg.IsMyPlayer ? prefab["UiMy"].Prefab : prefab["UiOpponent"].Prefab;
            var fromBillboard = msg.From.Character.BillboardTransform;
            if (msg.IsSuccess)
            {
                // 성공했을 때는 특수능력 발생
                DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
                {
                    var holder = msg.Target.SlotComponent.SpecialAbilityPresentSortingHolder.gameObject;
                    var board = PlayTriggerPrefab(msg.Target, prefab["Effect"]);
                    board.GetComponentInChildren<Animator>().Play("Open");
                    var icon = EffectTool.PlayOnce(iconEffect, holder.transform).GetComponentInChildren<Image>();
                    icon.sprite = fromBillboard.SpecialSprite;
                    icon.SetNativeSize();
                    var iconTimeDuration = timing["IconHiddenTime"];
                    // The icon is made fully transparent immediately, waits FadeInDelay, then
                    // fades to opaque over FadeInTime. Without the first step the icon would flash
                    // at full alpha before the delay.
                    DOSequenceEx.AppendCallback(DOSequenceEx.AppendInterval(DOSequenceEx.AppendCallback(DOTween.Sequence(),                           // 페이드 인 시작
                        delegate { if (isDestroyed(icon) == false) icon.color = new Color(1f, 1f, 1f, 0f); }),                                        // 가시성제거
                        timing["FadeInDelay"]),                                                                                                   // 인터벌
                        delegate { if (isDestroyed(icon) == false) DOTweenModuleUI.DOFade(icon, 1f, timing["FadeInTime"]); });                        // 페이드 인
                    // An IconHiddenTime of zero or less keeps the icon visible. A positive value
                    // hides it after that delay without destroying it.
                    if (iconTimeDuration > 0)
                    {
                        DOVirtualEx.DelayedCallFix(iconTimeDuration, delegate { if (isDestroyed(icon) == false) icon.color = new Color(1f, 1f, 1f, 0f); }, false); // 가시성제거
                    }

                    // 캐릭터 파괴
                    DOVirtualEx.DelayedCallFix(timing["CharacterDestroyDelay"], delegate
                    {
                        // The target may already have been destroyed while CharacterDestroyDelay
                        // was running, so the explosion and destruction are skipped in that case.
                        if (isDestroyed(msg.Target))
                            return;

                        var bomb = prefab["Bomb"];
                        PlayOnceInternal(
                            bomb.Prefab,
                            msg.Target.FigureComponent.FigureImage.transform,
                            null,
                            bomb.EffectType,
                            msg.Trigger.PresentPosition
                            );

                        // The character is destroyed only from the DeathEmphasis completion
                        // callback, so the emphasis finishes first.
                        msg.Target.DeathEmphasis(() => BattlefieldFuncs.DestroyCharacter(msg.Target));
                    });
                }, false);
            }
            else
            {
                // 실패했을 때는 재화변경(해골)
                DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], delegate
                {
                    // On failure no character is affected. The effect and the restore icon play on
                    // self, and the icon object is destroyed after IconHiddenTime, not just
                    // hidden.
                    EffectTool.PlayOnce("Prefabs/Fx/Fx_Duel_TheCollector_NoUse", self);
                    var obj = EffectTool.PlayOnce(iconEffect, self).GetComponentInChildren<Image>();
                    obj.sprite = fromBillboard.RestoreSprite;
                    obj.SetNativeSize();

                    DOVirtualEx.DelayedCallFix(timing["IconHiddenTime"], delegate
                    {
                        if (isDestroyed(obj) == false)
                            UnityEngine.Object.Destroy(obj.gameObject);
                    }, false);
                }, false);


            }



        }



        [Handler]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnHandle(SurturTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefab = msg.Trigger.TriggerPrefab;
            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {
                // This plays a hit bullet and the special icon. The icon always uses the UiMy
                // prefab, whichever side triggered it.
                EffectTool.PlayOnce(prefab["HitBullet"].Prefab, self);
                var obj = EffectTool.PlayOnce(prefab["UiMy"].Prefab, self).GetComponentInChildren<Image>();
                obj.sprite = msg.From.Character.BillboardTransform.SpecialSprite;
                obj.SetNativeSize();

                DOVirtualEx.DelayedCallFix(timing["IconHiddenTime"], delegate
                {
                    if (isDestroyed(obj) == false)
                        UnityEngine.Object.Destroy(obj.gameObject);
                }, false);
            }, false);
        }


#endif
        [Handler]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnHandle(StickTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var hitData = msg.Trigger.HitData;
            var from = msg.From.transform.position;
            var to = msg.Target.transform.position;
            var dir = to - from;
            var dirNormalized = dir.normalized;
            var dot = Vector3.Dot(dirNormalized, Vector3.forward);
            // Maps the direction's alignment with world forward onto a yaw of 0 to 180 degrees: a
            // dot of 1 gives 180, a dot of 0 gives 90, a dot of -1 gives 0. Only the forward
            // component is used, so left and right targets at the same depth get the same angle.
            var angle = (dot + 1) / 2 * 180f;
            var prefab = msg.Trigger.TriggerPrefab;
            var self = EffectTool.PlayOnce(prefab["Self"].Prefab, msg.From.Character.BillboardTransform);
            var localEulerAngle = self.transform.localEulerAngles;
            self.transform.localEulerAngles = localEulerAngle.OverrideY(angle);
            DOVirtualEx.DelayedCallFix(timing["HitDelay"], () => EffectTool.PlayOnce(prefab["Hit"].Prefab, msg.Target.transform), false);
        }

        public class SimpleMagicMessage : TriggerPresentationMessageBase
        {
            public float HitDelay;
        }


        [Handler]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnHandle(PlayResourceGlowEffectMessage msg)
        {
            // Without the main duel module there is no HUD to glow on, so nothing is played.
            var duelSceneMainModule = GameSystem.FindModule<DuelSceneMainModule>();

            if (duelSceneMainModule == null)
                return;

            Transform icon = null;
            // Only Player1 and Player2 have a resource icon. Any other value returns without
            // playing anything.
            switch (msg.TargetPlayer)
            {
                case PlayerNo.Player1:
                    icon = duelSceneMainModule.MyPlayerHUD.ResourcesIcon;
                    break;
                case PlayerNo.Player2:
                    icon = duelSceneMainModule.OpponentPlayerHUD.ResourcesIcon;
                    break;
                default:
                    return;
            }

            if (icon == null)
                return;

            var prefabName = "Prefabs/Fx/Fx_Duel_TheCollector_UIMyStart";


            var go = EffectTool.PlayOnce(prefabName, icon, true);


        }



        [Handler]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnHandle(PlayCommonLeaderSkillEffectMessage msg)
        {
            var battlefeildModule = Melvezo.GameSystem.FindModule<BattlefieldModule>();

            if (battlefeildModule == null)
                return;

            var triggerPrefab = msg.Trigger.TriggerPrefab;

            Leader leader = null;
            string triggerPrefabKey;

            if (msg.TargetPlayer == battlefeildModule.MyPlayerNo)
            {
                triggerPrefabKey = "LeaderSkillEffect_MyLeader";
                leader = battlefeildModule.MyLeader;
            }

            else if (msg.TargetPlayer == battlefeildModule.OpponentPlayerNo)
            {
                triggerPrefabKey = "LeaderSkillEffect_OpponentLeader";
                leader = battlefeildModule.OpponentLeader;
            }

            else
            {
                // An unmatched player gets an empty key, so the lookup below normally fails and
                // the handler returns without playing anything.
                triggerPrefabKey = string.Empty;
                leader = null;
            }


            // A trigger that has no entry for this side plays nothing. This check runs before the
            // leader null check.
            if (triggerPrefab.TryGetValue(triggerPrefabKey, out var triggerPrefab1) == false)
                return;

            if (leader == null)
                return;

            var figure = leader.FigureImage.transform;
            var rectTransform = leader.FigureImage.rectTransform;
            var figureImage = leader.FigureImage.mainTexture;

            var self = PlayOnceInternal(
                triggerPrefab1.Prefab, figure,
                () => { },
                EffectType.ParticleSystem,
                EffectPosition.FigureImage
                );

            if (triggerPrefab1.UseColorVariation)
                ProcessColorVariation(self, triggerPrefab1);

            var materials = self.GetComponentsInChildren<MaterialTextureSetter>();
            foreach (var material in materials)
            {

                // Each setter receives the leader's own figure texture, so the effect shows that
                // leader's image.
                material.ApplyMainTexture(figureImage, MaterialTextureSetter.TextureSoruce.LeaderImage);

                var particle = material.GetComponent<ParticleSystem>();
                if (particle != null)
                {
                    var particleMain = particle.main;
                    // The particle start size is set from the leader image's rect size, so the
                    // effect matches the picture's width and height in the same units as its
                    // sizeDelta.
                    particleMain.startSizeXMultiplier = rectTransform.sizeDelta.x;
                    particleMain.startSizeYMultiplier = rectTransform.sizeDelta.y;
                }
            }


        }


        [Handler]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnHandle(LeaderDamageWhenCharacterLeaveMessage_Start msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var head = prefab["Start"];

            // The start effect is attached to Root, not to any card.
            EffectTool.PlayOnce(head.Prefab, this.Root);
        }

        [Handler]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnHandle(LeaderDamageWhenCharacterLeaveMessage_OnDamage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;

            var position = msg.From.transform.position;
            var leader = msg.Leader;

            // The slot, slot-front and shoot effects all play on the card that is leaving, which
            // is the source of the shot.
            PlayTriggerPrefab(msg.From, prefab["Slot"]);

            PlayTriggerPrefab(msg.From, prefab["SlotFront"]);

            var shoot = PlayTriggerPrefab(msg.From, prefab["Shoot"]);
            shoot.transform.localScale = Vector3.one;
            // The shot is reparented to Root after its scale is reset to one, so it is not carried
            // by the source slot's transform. The stretch below then starts from a unit scale.
            shoot.transform.SetParent(Root);

            var rotationHelper = shoot.GetComponentInChildren<ZenviRen.Presentation.EffectRotationHelper>();
            if (rotationHelper != null)
            {
                var leaderPosition = leader.BillboardTransform.transform.position;
                rotationHelper.Process(position, leaderPosition);
                var dir = leaderPosition - position;
                var dist = dir.magnitude;
                var size = Slot.GetSize();
                // Stretches the shot along its local Y so that one slot height spans the whole
                // distance to the leader. With a slot height of 200 and a distance of 600, the
                // scale is 3.
                var scale = dist / size.y;
                rotationHelper.transform.localScale = new Vector3(1f, scale, 1f);
            }



            // The hit effect and the damage reaction play at the same time, not after the shot
            // travels.
            DirectorTool.PlayOnce(prefab["LeaderHit"].Prefab, leader.FigureTransform, null, null, true);
            leader.PlayDamaged(string.Empty, false, false);
        }

    }
}
