/*
 * Presentation handlers for several card triggers in one part of TriggerShotModule. Each handler
 * takes a trigger message and plays prefabs on slots or characters. It animates materials and
 * transforms with DOTween, and some handlers also apply damage visuals. The handlers share the
 * class's mat, prefab and timing lookups, and some call ExecuteEnd, ExecutePreEnd or
 * ExecuteToEndIncreaseHP, either right away or from a delayed callback.
 */
using System;
using System.Linq;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using Debug = UnityEngine.Debug;
using IxmeZa;
using ZenviRen.AssetBundle;
using Object = UnityEngine.Object;
using ZenviRen;
using DG.Tweening.Core;
using Random = System.Random;
using ZenviRen.UI;

namespace ZenviRen.DuelScene
{
    internal partial class TriggerShotModule : TriggerShotModuleBase
    {
        /// <summary>
        /// Sinks each target's figure out of view: it shrinks to zero scale and moves to world Y
        /// -0.35, while the shared mat's _Slide runs from 1.1 down to -0.1 over ScaleDownDuration.
        /// The characters listed for removal are then dispatched as RemoveCharacterMessages.
        /// </summary>
        private void CalamitousPortalDisappearExecute(CalamitousPortalDisappearTriggerMessage msg)
        {
            foreach (var slot in msg.Targets)
            {
                Character character;
                Image image;

                character = slot.Character;

                if (character == null)
                {
                    continue;
                }

                image = character.FigureImageTransform.GetComponent<Image>();
                // Image.material returns the assigned material without instancing, so every target
                // in this loop drives the same mat. Each iteration resets _Slide to 1.1 and starts
                // another DOFloat on that one material.
                image.material = mat;
                image.material.SetFloat("_Slide", 1.1f);
                image.material.DOFloat(-0.1f, "_Slide", timing["ScaleDownDuration"]);

                PlayTriggerPrefab(slot, prefab["Particle"]);
                character.Figure.StopIdleAnimation();

                character.FigureTransform.DOScale(Vector3.zero, timing["ScaleDownDuration"]);
                character.FigureTransform.DOMoveY(-0.35f, timing["ScaleDownDuration"]);
            }

            // RemoveCharacters may be null, and then no removal is sent. Removal is dispatched
            // immediately, not after the scale tween, with PlayPresentation false on each message.
            if (msg.RemoveCharacters != null)
            {
                foreach (var item in msg.RemoveCharacters)
                {
                    RemoveCharacterMessage removeChr = new RemoveCharacterMessage
                    {
                        CardID = item.CardId,
                        SlotEnum = item.SlotEnum,
                        PlayPresentation = false
                    };

                    removeChr.Dispatch();
                }
            }

        }

        /// <summary>
        /// Reverse of the disappear effect for a single target. _Slide rises from -0.1 to 1.1 while
        /// the figure scales and moves. When both tweens finish, the original material and the idle
        /// animation come back.
        /// </summary>
        private void CalamitousPortalAppearEachTriggerExecute(CalamitousPortalAppearEachTriggerMessage msg)
        {
            var slot = msg.Target;
            var character = slot.Character;

            if (character == null)
                return;
            
            var img = character.FigureImageTransform.GetComponent<Image>();

            // Scale and material are captured before anything is changed, because the final
            // callback and the scale tween rely on these values.
            Vector3 originScale = character.FigureTransform.localScale;
            Material defaultMaterial = img.material;

            character.Figure.StopIdleAnimation();

            img.material = mat;
            img.material.SetFloat("_Slide", -0.1f);

            img.material.DOFloat(1.1f, "_Slide", timing["ScaleUpDuration"]);

            PlayTriggerPrefab(msg.Target, prefab["ParticleUp"]);
            PlayTriggerPrefab(msg.Target, prefab["Up"]);

            var seq = DOTween.Sequence();

            var firstTween = character.FigureTransform.DOScale(originScale, timing["ScaleUpDuration"]);

            var ankMvtChar = character.FigureTransform.GetComponent<RectTransform>();

            var tween = ankMvtChar.DOAnchoredMove(new Vector3(0, 0.15f, 0), timing["ScaleUpDuration"]);

            // Append followed by Join makes the scale and the anchored move start together. The
            // callback added next runs only after the longer of the two ends.
            seq.Append(firstTween);
            seq.Join(tween);

            seq.AppendCallbackFix(() =>
            {
                img.material = defaultMaterial;
                character.Figure.StartIdleAnimation();
            });

            // Called as soon as the tweens are scheduled; it does not wait for the sequence or its
            // restore callback.
            ExecuteEnd();
        }

        

        /// <summary>
        /// Every target gets the Start prefab before any target plays damage. Targets are not
        /// checked for an empty Character here. The end is delayed by the EndDuration entry of the
        /// timing table.
        /// </summary>
        private void PhalanxVirusExecute(PhalanxVirusTriggerMessage_Remake msg)
        {
            foreach (Slot target in msg.Targets)
                PlayTriggerPrefab(target, prefab["Start"]);

            foreach (Slot target in msg.Targets)
                CharacterPlayDamaged(target.Character, msg.Trigger.HitData, null);
            
            DG.Tweening.DOVirtual.DelayedCall(timing[TSWinterSoldierBarrageKey.EndDuration], () =>
            {
                ExecuteEnd();
            });
        }

        private void BruceBannerTransformExecute(BruceBannerTransformTriggerMessage msg)
        {
            // Signalled before the projectile is fired, and ExecuteToEndIncreaseHP follows in the
            // same call.
            ExecutePreEnd();

            var mainModule = Melvezo.GameSystem.FindModule<DuelSceneMainModule>();

            // The projectile starts from the resources icon of the HUD belonging to the source's
            // owner: the local player's HUD when the source is theirs, otherwise the opponent's
            // HUD.
            if (mainModule.MyPlayerNo == msg.From.PlayerNo)
            {
                var myHud = mainModule.MyPlayerHUD;
                FireScreenProjectile(myHud.ResourcesIcon.position,msg.From.Character.CharacterCenterTransform.position, null);
            }
            else
            {
                var opponentHud = mainModule.OpponentPlayerHUD;
                FireScreenProjectile(opponentHud.ResourcesIcon.position, msg.From.Character.CharacterCenterTransform.position, null);
            }

            ExecuteToEndIncreaseHP();
        }

        /// <summary>
        /// Transformation visual. Any groggy effect child is destroyed so it does not overlap. The
        /// Start prefab's before and after containers are filled with the origin and target
        /// billboard sprites. The timeline's ImageOn action swaps the figure and glow sprites to
        /// the target sprite. Two shakes then run in sequence.
        /// </summary>
        private void BruceBannerTransformExecute2(BruceBannerTransformTriggerMessage msg)
        {
            MainTextureTargetContainer before;
            MainTextureTargetContainer after;

            var groggeyChild = msg.From.Character.transform.FindChildByName("Fx_Duel_Groggy_TypeA(Clone)");
            
            if (groggeyChild != null)
                DirectorTool.Destroy(groggeyChild.gameObject);

            var go = PlayTriggerPrefab(msg.From.Character, prefab["Start"]);

            var image = msg.From.Character.FigureImageTransform.GetComponent<Image>();
            var glow = msg.From.Character.BillboardTransform.FindChildByName<Image>("Glow");
            
            before = go.FindChildByName("OriginImageSet").GetComponent<MainTextureTargetContainer>();
            after = go.FindChildByName("TargetImageSet").GetComponent<MainTextureTargetContainer>();
            
            var originImage = AssetBundleManager.LoadCardAsset<Sprite>(msg.OriginName, "billboard");
            before.Apply(originImage);

            var targetSprite = AssetBundleManager.LoadCardAsset<Sprite>(msg.TargetName, "billboard");
            after.Apply(targetSprite);

            var mdUnitIdlePlayDir = go.GetComponent<PlayableDirectorHelper>();
            // These entries are assigned by indexer, so they replace any actions already stored
            // under the same keys. ImageOff is left empty on purpose so the key exists but does
            // nothing.
            mdUnitIdlePlayDir.ActionPool["ImageOff"] = (duration) => { };
            mdUnitIdlePlayDir.ActionPool["ImageOn"] = (duration) => {
                image.sprite = targetSprite;
                glow.sprite = targetSprite;
            };

            // The second shake starts after an interval equal to FirstShakeDuration, so the two
            // shakes run back to back rather than overlapping.
            DOTween.Sequence()
                .AppendCallback(() => msg.From.Character.FigureImageTransform.DOShakePosition(timing["FirstShakeDuration"], timing["FirstShakeStrength"], (int)timing["FirstShakeVibrato"], 90f))
                .AppendInterval(timing["FirstShakeDuration"])
                .AppendCallback(() => msg.From.Character.FigureImageTransform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], (int)timing["ShakeVibrato"], 90f));
        }
        /// <summary>
        /// One flame timeline is played per target slot, and damage is then applied to the
        /// characters resolved from HitTarget, each with the Hit prefab.
        /// </summary>
        private void SurturExecute(SurturLeaderSkillMessage msg)
        {
            foreach (Slot target in msg.Targets)
            {
                PlayableDirectorHelper flame = DirectorTool.PlayOnce(prefab["FlameEffect"].Prefab, target.transform, null, null, true);
                // Scale is set while the flame is still under the slot. SetParent without a second
                // argument keeps world position, rotation and scale, so the flame keeps the
                // slot-relative size after it moves under Root.
                flame.transform.localScale = Vector3.one;
                flame.transform.SetParent(Root);
                flame.SetActiveTimelineObject(false);
                flame.SetTimeScale(timing["TimeScale"]);
            }

            foreach (Character target in GetCharacterFromTargetSlots(msg.HitTarget))
                CharacterPlayDamaged(target, msg.Trigger.HitData, prefab["Hit"]);
        }

        /// <summary>
        /// Fires one projectile per target in random order. On impact each plays the Hit prefab and
        /// the damage reaction. The sound effect is timed separately by the Shoot timing.
        /// </summary>
        private void WinterSoldierBoomExecute2(WinterSoldierBoomTriggerMessage_Remake msg)
        {
            // An empty target list only logs a warning and returns, so no end call is made from
            // here.
            if (msg.Targets.Count < 1)
            {
                Debug.LogWarning(DEBUG_MSG.LOGIC + "타겟 카드가 0장입니다! 에러 확인 부탁드립니다!");

                return;
            }

            DOVirtual.DelayedCall(timing[TSWinterSoldierRocketTimingKey.Shoot], () => _soundPlayer.PlaySE(ESFXKey.TH7_AfterEffect_Thor_Attack));


            Sequence seq = DOTween.Sequence();

            var projData = msg.Trigger.ProjectileData;
            var currentProj = projData.CurrentProjectileData;

            Vector3 fromPos = msg.From.Character.CharacterCenterTransform.position;

            // Shuffles msg.Targets in place, so the message's own list order changes for any later
            // reader.
            IxmeZa.ListEx.Shuffle(msg.Targets);
            
            foreach (var slot in msg.Targets)
            {
                // Captured per iteration. C# gives each foreach iteration its own slot variable,
                // so every closure hits its own target.
                Vector3 toPos = slot.transform.position;

                seq.AppendCallbackFix(() =>
                {
                    BaseProjectile projectile = ProjectileFactory.CreateProjectile(projData.ProjectileType, currentProj.ProjectilePrefab, currentProj);

                    ColorSelector.Set(projectile.GameObject, currentProj.ColorVariation);

                    projectile.Fire(fromPos, toPos, () =>
                    {
                        GameObject hitEffect;

                        hitEffect = PlayTriggerPrefab(slot, prefab["Hit"]);
                        // Puts the hit effect flat on the slot: local rotation is zeroed, and the
                        // local Y offset is overridden to 0.
                        hitEffect.transform.localEulerAngles = Vector3.zero;
                        hitEffect.transform.localPosition = hitEffect.transform.localPosition.OverrideY(0);
                        CharacterPlayDamaged(slot.Character, msg.Trigger.HitData, null);
                    });
                });
                // Spaces the shots out. For example, with 3 targets and EachTargetDelay 0.2, shots
                // fire at 0, 0.2 and 0.4 seconds after the sequence starts.
                seq.AppendIntervalFix(timing["EachTargetDelay"]);
            }
        }

        /// <summary>
        /// Moves a card image from From to To. The From image plays out its loop parameter over
        /// ShotDuration. After a 0.3 s gap the To image loops in, and the handler ends half of
        /// avgBgmWaitTime later. For example, with duration 1 and avgBgmWaitTime 2, the move starts
        /// at 1.3 s and the end call runs at 2.3 s.
        /// </summary>
        private void VisionMoveExecute(VisionMoveTriggerMessage msg)
        {
            var fromImage = PlayTriggerPrefab(msg.From, prefab[TRIGGER_PREFAB_KEYS.A_T_FROM]).GetComponent<Image>();
            float duration = timing[FormatDuration.ShotDuration];
            // This local mat hides the class field of the same name. The loaded asset is assigned
            // to both images without instancing, so both share one material.
            Material mat = Resources.Load<Material>(
                CONSTANT.CARD_RESOURCE_PATH + msg.Trigger.SourceData.GetCardImageName() +
                CONSTANT.BILLBOARD_MATERIAL_PATH);
            
            fromImage.material = mat;
            fromImage.material.DOFloat(VISION_MOVE_VALUE.FROM_LOOP_END, EFFECT_PARAM_NAME.UIMOVE_SABANA_LOOP, duration);

            TweenCallback fire = () =>
            {
            };

            TweenCallback move = () =>
            {
                var toImage = PlayTriggerPrefab(msg.To, prefab[TRIGGER_PREFAB_KEYS.A_T_TO]).GetComponent<Image>();

                toImage.material = mat;
                // Because the material is shared, resetting the parameter here also resets what
                // the From image shows.
                toImage.material.SetFloat(EFFECT_PARAM_NAME.UIMOVE_SABANA_LOOP, 0);

                toImage.material.DOFloat(VISION_MOVE_VALUE.TO_LOOP_END, EFFECT_PARAM_NAME.UIMOVE_SABANA_LOOP, timing[TRIGGER_TIMING.VISION_MOVE_TO_LOOP_DURATION])
                    .OnComplete(() =>
                    {
                        toImage.material.SetFloat(EFFECT_PARAM_NAME.UIMOVE_SABANA_LOOP, 0);
                        toImage.material.DOFloat(EFFECT_PARAM_VALUE.UIMOVE_SABANA_LOOP, EFFECT_PARAM_NAME.UIMOVE_SABANA_LOOP, timing[TRIGGER_TIMING.VISION_MOVE_TO_LOOP_DURATION]);
                    });
            };

            TweenCallback comp = () =>
            {
                ExecuteToEndIncreaseHP();
            };


            DOTween.Sequence()
                .AppendInterval(duration)
                .AppendCallback(fire)
                .AppendInterval(0.3f)
                .AppendCallback(move)
                .AppendInterval(avgBgmWaitTime / 2)
                .AppendCallback(comp);
        }
        /// <summary>
        /// Plays the Idle director on the trigger and the Batlin and Shield prefabs on each target.
        /// When the timeline raises OverdriveInit, the color presets' delay is set from the core
        /// data. The timeline is switched off and the handler ends after the Exec timing.
        /// </summary>
        private void SocomExecute(BuildUpInitTriggerMessage msg)
        {
            var pd = PlayTriggerPrefab(msg.Trigger, prefab[TSSocomNode.Idle]).GetComponentInChildren<PlayableDirectorHelper>();

            foreach (var slot in msg.Targets)
            {
                PlayTriggerPrefab(slot, prefab[TSSocomNode.Batlin]);
                PlayTriggerPrefab(slot, prefab[TSSocomNode.Shield]);
            }

            pd.ActionPool.Add(
                "OverdriveInit",
                (_) =>
                {
                    // First throws if no TriggerRange entry has a CorenCount condition whose value
                    // matches msg.CorenCount.
                    var core = GameProperty.TriggerRange.First((ele) =>
                        ele.ConditionValue == (int)msg.CorenCount && ele.ConditionType == CONDITION_TYPE.CorenCount);

                    // Counts ColorData values from the end while they exceed core.Value. For
                    // example, [1,4,7,9] with core.Value 5 reverses to 9,7,4 and stops at 4,
                    // giving 2. That yields a delay of 10, or 20 whenever any transcendent target
                    // exists.
                    var glr = msg.ColorData.Reverse().TakeWhile((ele) => ele > core.Value);

                    var color = 0;

                    if (msg.TranscendentTargets.Count > 0)
                        color = 20;
                    else
                        color = glr.Count() * 5;

                    EffectColorSet colorChanger = pd.GetComponentInChildren<EffectColorSet>();

                    foreach (var setColor in colorChanger.Setting.SetColorPreset)
                        setColor.Delay = color;

                    colorChanger.StartColorSet();
                }
            );

            DOTween.Sequence()
                .AppendInterval(timing[TSSocomKey.Exec])
                .AppendCallback(() =>
                {
                    pd.SetActiveTimelineObject(false);
                    ExecuteToEndIncreaseHP();
                });
        }

        /// <summary>
        /// Same flow as SocomExecute using the TSSocomUMNode prefabs, and it still reads
        /// TSSocomKey.Exec for its end delay.
        /// </summary>
        private void SocomUltraMaxExecute(BuildUpInitTriggerMessage msg)
        {
            var pd = PlayTriggerPrefab(msg.Trigger, prefab[TSSocomUMNode.Idle]).GetComponentInChildren<PlayableDirectorHelper>();

            foreach (var slot in msg.Targets)
            {
                PlayTriggerPrefab(slot, prefab[TSSocomUMNode.Batlin]);
                PlayTriggerPrefab(slot, prefab[TSSocomUMNode.Shield]);
            }

            pd.ActionPool.Add(
                "OverdriveInit",
                (_) =>
                {
                    var core = GameProperty.TriggerRange.First((ele) =>
                        ele.ConditionValue == (int)msg.CorenCount && ele.ConditionType == CONDITION_TYPE.CorenCount);

                    var glr = msg.ColorData.Reverse().TakeWhile((ele) => ele > core.Value);

                    var color = 0;

                    if (msg.TranscendentTargets.Count > 0)
                        color = 20;
                    else
                        color = glr.Count() * 5;

                    ZenviRen.Presentation.EffectColorSet colorChanger = pd.GetComponentInChildren<ZenviRen.Presentation.EffectColorSet>();

                    foreach (var setColor in colorChanger.Setting.SetColorPreset)
                        setColor.Delay = color;

                    colorChanger.StartColorSet();
                }
            );

            DOTween.Sequence()
                .AppendInterval(timing[TSSocomKey.Exec])
                .AppendCallback(() =>
                {
                    pd.SetActiveTimelineObject(false);
                    ExecuteToEndIncreaseHP();
                });
        }
        /// <summary>
        /// The skill effect is played on every target slot, including empty ones. Only slots with a
        /// character get an ice billboard showing that card's billboard sprite.
        /// </summary>
        private void YmirExecute(YmirLeaderSkillMessage msg)
        {
            foreach (Slot target in msg.Targets)
                PlayTriggerPrefab(target, prefab["YmirLeaderSkillEffect"]);

            foreach (Slot target in msg.Targets)
            {
                Character character = target.Character;

                if (character == null)
                    continue;

                CardDesc enemyCard = character.Card;
                var go = PlayTriggerPrefab(target, prefab["IceBillboard"]);
                MainTextureTargetContainer container = go.GetComponent<MainTextureTargetContainer>();

                container.Apply(AssetBundleManager.LoadCardAsset<Sprite>(enemyCard.Name, "billboard"));
                // Registers a callback under this condition and the card's id. The callback plays
                // the ice prefab's director if one is present; ConditionPresentation decides when
                // it runs.
                ConditionPresentation.SetOnRemoveCharacterCondition(msg.ConditionID, enemyCard.CardId, () =>
                {
                    PlayableDirectorHelper eff = go.GetComponent<PlayableDirectorHelper>();

                    if (eff != null)
                        eff.Play();
                });
            }
        }

    }
}
