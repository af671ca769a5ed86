/*
 * Presentation handlers for several card triggers (Noise, Hulk, Hulkbuster armor, death shots, web
 * catch, Thanos transform and the Infinity Gauntlet). Each handler reads the prefab table from
 * mTriggerData, and some also read the Timing and Easing tables, all by string keys such as
 * "Start" or "Hit". It then builds local Action or Func steps from them. Data flows from the
 * trigger message (From, Target, Targets, card names) into slots and characters. Effects are
 * spawned through PlayTriggerPrefab, motion runs through DOTween, and figure images or materials
 * are swapped.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Melvezo;
using IxmeZa;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using static ZenviRen.Message;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    internal partial class TriggerShotModule : TriggerShotModuleBase
    {
        #region Noise
        /// <summary>
        /// Takes no message, so its single step spawns the "Noise" prefab on the class's own
        /// character and copies that character's billboard image into the spawned object.
        /// </summary>
        private void NoiseBillboardTrigger()
        {
            var prefab = mTriggerData.TriggerPrefab;

            Action noise = () =>
            {
                var triggerObj = PlayTriggerPrefab(character, prefab["Noise"]);
                var imageSet = triggerObj.GetComponent<MainTextureTargetContainer>();
                // A Noise prefab without a MainTextureTargetContainer still plays, just without
                // the billboard image.
                if (imageSet != null)
                {
                    imageSet.ApplyBillboardImage(character);
                }
            };
        }
        #endregion

        #region Hulk
        /// <summary>
        /// `new` hides an inherited member of the same name. The steps are the start effect, a
        /// shake of the acting character, a floor-hit effect, the Hulk attack effect and per-target
        /// hits.
        /// </summary>
        private new void HulkMaestroAttackAroundTrigger(HulkMaestroAttackAroundTriggerMessage msg)
        {
            var prefab = mTriggerData.TriggerPrefab;
            var timing = mTriggerData.Timing;

            Action start = () =>
            {
                PlayTriggerPrefab(msg.From, prefab["Start"], null);
            };

            Action shake = () =>
            {
                // DOShakePosition takes an integer vibrato, so the float from Timing is rounded,
                // for example 9.6 becomes 10. The final 90 is the randomness angle in degrees.
                character.transform.DOShakePosition(
                    timing["ShakeDuration"],
                    timing["ShakeStrength"],
                    Mathf.RoundToInt(timing["ShakeVibrato"]),
                    90
                );
            };

            Action hitFloor = () =>
            {
                PlayTriggerPrefab(msg.From, prefab["HitFloor"], null);
            };

            // Hulk Attack prefab
            Action hulkAttack = () =>
            {
                PlayTriggerPrefab(msg.From, prefab["HulkAttack"], null);
            };

            Action hit = () =>
            {
                // Each target gets the hit effect and then a damage reaction using the trigger's
                // shared HitData. An empty Targets list plays nothing.
                foreach (var slot in msg.Targets)
                {
                    PlayTriggerPrefab(slot, prefab["Hit"], null);
                    CharacterPlayDamaged(slot.Character, msg.Trigger.HitData, null);
                }
            };
        }
        #endregion

        #region Star-Lord
        /// <summary>
        /// Swaps the acting character's figure art to the card named by msg.TargetName. The
        /// timeline of the "Change" prefab drives the moment of the swap through named entries in
        /// its PlayableDirectorHelper ActionPool.
        /// </summary>
        private new void CallHulkbusterArmorTrigger(CallHulkbusterArmorTriggerMessage msg)
        {
            var prefab = mTriggerData.TriggerPrefab;

            Action change = () =>
            {
                var targetCharacter = msg.From.Character;
                // The Image is fetched before the prefab plays, so both callbacks below close over
                // the same component.
                var image = targetCharacter.FigureImageTransform.GetComponent<Image>();

                var triggerObj = PlayTriggerPrefab(msg.From, prefab["Change"], null);
                var helper = triggerObj.GetComponent<PlayableDirectorHelper>();

                // Assigning by key replaces any callback already stored under "ImageOff" in this
                // helper. The duration argument is ignored.
                helper.ActionPool["ImageOff"] = (float duration) =>
                {
                    image.SetActive(false);
                };

                helper.ActionPool["ImageChange"] = (float duration) =>
                {
                    image.SetActive(true);
                    // The image is reactivated before its sprite is replaced with the "billboard"
                    // asset of the target card.
                    image.sprite = AssetBundleManager.LoadCardAsset<Sprite>(msg.TargetName, "billboard");
                };
            };
        }
        #endregion

        #region Deathshots
        /// <summary>
        /// Start and target positions are read when the handler runs, not when its steps run. If a
        /// figure moves in between, the shot still uses the earlier positions.
        /// </summary>
        private new void DeathShootProjectileTrigger(DeathShootProjectileTriggerMessage msg)
        {
            var prefab = mTriggerData.TriggerPrefab;

            var startPos = msg.From.Character.FigureCenterTransform.position;

            var projData = msg.Trigger.ProjectileData;
            var currentData = projData.CurrentProjectileData;

            var targetPos = msg.Target.Character.FigureCenterTransform.position;

            Action start = () =>
            {
                var triggerObj = PlayTriggerPrefab(msg.From, prefab["Start"], null);
                // Moves the spawned start effect onto the shooter's figure center, overriding
                // where PlayTriggerPrefab placed it.
                triggerObj.transform.position = startPos;
            };

            Action fire = () =>
            {
                var projObj = ProjectileFactory.CreateProjectile(projData.ProjectileType, null, projData.CurrentProjectileData);
                var colorSelector = projObj.GameObject.GetComponent<ColorSelector>();

                // Tinting happens only when the projectile has a ColorSelector and the data names
                // a non-empty ColorVariation. Otherwise the projectile keeps its own colors.
                if (colorSelector != null && !currentData.ColorVariation.IsNullOrEmpty())
                {
                    colorSelector.Apply(currentData.ColorVariation);
                }

                Action hit = () =>
                {
                    PlayTriggerPrefab(msg.Target, prefab["Hit"], null);
                };

                // The hit effect on the target is passed into Fire as a callback, so Fire decides
                // when it plays.
                projObj.Fire(startPos, targetPos, hit);
            };
        }

        /// <summary>
        /// Plays a particle effect on the removed character and dissolves its figure by sliding a
        /// shader value over DisappearDuration.
        /// </summary>
        private new void DeathRemoveCharacterTrigger(DeathRemoveCharacterTriggerMessage msg)
        {
            var prefab = mTriggerData.TriggerPrefab;
            var timing = mTriggerData.Timing;

            Action particle = () =>
            {
                var effectObj = PlayTriggerPrefab(msg.Target, prefab["Particle"], null);
                // The scale is reset first. SetParent then keeps the world transform by default,
                // so the effect stays where it spawned but is now owned by Root.
                effectObj.transform.localScale = Vector3.one;
                effectObj.transform.SetParent(Root);
            };

            Action dispose = () =>
            {
                var image = msg.Target.Character.FigureImageTransform.GetComponent<Image>();
                // A fresh Material instance is created so that setting _Slide changes only this
                // image and not every user of the loaded asset.
                image.material = new Material(
                    BundleResources.Load<Material>("Materials/Ch_slot_Invert")
                );

                // Tweens _Slide from 1.1 down to -0.1. Halfway through DisappearDuration the value
                // is 0.5.
                IxmeZa.DOTweenEx.ToFloat(1.1f, -0.1f, timing["DisappearDuration"], (t) =>
                {
                    image.material.SetFloat("_Slide", t);
                });
            };
        }
        #endregion

        #region Crab-Cakes
        private new void YourFriendlyNeighborTrigger(YourFriendlyNeighborTriggerMessage msg)
        {
            // Iterating a Transform visits only its direct children, so deeper descendants keep
            // their own active state.
            Action<Transform, bool> setActiveChilds = (root, isActive) =>
            {
                foreach (Transform child in root)
                {
                    child.gameObject.SetActive(isActive);
                }
            };

            var prefab = mTriggerData.TriggerPrefab;
            var timing = mTriggerData.Timing;
            var easing = mTriggerData.Easing;

            // Resets a web object: it hides MovePivot's children, places the object at initPos
            // through its RectTransform, zeroes MovePivot and Pivot, and finally deactivates it.
            Action<GameObject, Vector3> init = (obj, initPos) =>
            {
                var movePivot = obj.transform.FindChildByName("MovePivot");
                setActiveChilds.Invoke(movePivot, false);

                var rt = obj.GetComponent<RectTransform>();
                rt.anchoredPosition = initPos;

                movePivot.transform.localPosition = Vector3.zero;
                var pivot = obj.transform.FindChildByName("Pivot");
                pivot.transform.localPosition = Vector3.zero;

                obj.SetActive(false);
            };

            // Activates the object, plays its particle sound on the lane matching the character's
            // slot column, and tweens MovePivot. The tween is returned so the caller can set its
            // easing.
            Func<GameObject, Vector3, float, Tween> createMovePivotTween = (obj, targetPos, duration) =>
            {
                obj.SetActive(true);
                var movePivot = obj.transform.FindChildByName("MovePivot");

                var soundTag = obj.GetComponent<ZenviRen.Sound.SoundTag>();
                if (soundTag != null) { soundTag.PlaySoundGroup(ZenviRen.Sound.SoundType.Particle, (ZenviRen.Sound.MusicLane)character.Slot.Column); }

                var movePivotTween = movePivot.transform.DOLocalMove(targetPos, duration);
                return movePivotTween;
            };

            // Crabcake catch figure and rotate tween
            Action catchFigure = () =>
            {
                // -Vector3.up * 30 is (0, -30, 0), so the web's MovePivot travels 30 local units
                // downward.
                var tween = createMovePivotTween(catchFigureWeb, -Vector3.up * 30f, timing["CatchFigureDuration"]);

                tween.SetEase(easing["CatchFigureEasing"]);
            };

            //Crabcake appear catch figure effect
            Action enableFxWeb = () =>
            {
                // Reveals the "Fx_Web" child of the catch object, one of the children that init
                // hid.
                var fx = catchFigureWeb.transform.FindChildByName("Fx_Web");
                fx.SetActive(true);
            };

            //Crabcake move figure up
            Action moveUp = () =>
            {
                // The figure and its "UI" child move up 6 units with the same duration and easing,
                // so the UI stays aligned with the figure while it is pulled.
                var ui = character.transform.FindChildByName("UI");

                var figureTween = character.FigureTransform.DOLocalMove(Vector3.up * 6f, timing["PullFigureDuration"]);
                figureTween.SetEase(easing["PullFigureEasing"]);

                var pivotTween = ui.DOLocalMove(Vector3.up * 6f, timing["PullFigureDuration"]);
                pivotTween.SetEase(easing["PullFigureEasing"]);
            };

            // Crabcake Speed line FX
            Action action = () =>
            {
                // The speed-line effect plays on the message target, not on the class's character.
                PlayTriggerPrefab(msg.Target, prefab["SpeedLine"], null);
            };
        }
        #endregion

        #region Thanos
        /// <summary>
        /// Transforms the acting figure from msg.OriginName art to msg.TargetName art, with two
        /// shakes timed by separate Timing keys.
        /// </summary>
        private new void InfinityThanosTransformTrigger(InfinityThanosTransformTriggerMessage msg)
        {
            var prefab = mTriggerData.TriggerPrefab;
            var timing = mTriggerData.Timing;

            Action preS = () =>
            {
                // An existing groggy effect clone on the figure is destroyed before the transform
                // effect is spawned.
                var eyebeamObj = fromCharacter.transform.FindChildByName("Fx_Duel_Groggy_TypeA(Clone)");
                if (eyebeamObj != null) { DirectorTool.Destroy(eyebeamObj.gameObject); }

                var triggerObj = PlayTriggerPrefab(fromCharacter, prefab["Start"]);

                var image = fromCharacter.FigureImageTransform.GetComponent<Image>();
                var glow = fromCharacter.BillboardTransform.FindChildByName<Image>("Glow");

                // The Start prefab is expected to hold children named "OriginImageSet" and
                // "TargetImageSet", which show the old and new billboard art.
                var originImageSet = triggerObj.FindChildByName("OriginImageSet").GetComponent<MainTextureTargetContainer>();
                var targetImageSet = triggerObj.FindChildByName("TargetImageSet").GetComponent<MainTextureTargetContainer>();

                var originSprite = AssetBundleManager.LoadCardAsset<Sprite>(msg.OriginName, "billboard");
                originImageSet.Apply(originSprite);
                var targetSprite = AssetBundleManager.LoadCardAsset<Sprite>(msg.TargetName, "billboard");
                targetImageSet.Apply(targetSprite);

                var helper = triggerObj.GetComponent<PlayableDirectorHelper>();
                // Registered as a no-op, so the timeline's ImageOff point leaves the figure
                // visible here.
                helper.ActionPool["ImageOff"] = (float duration) =>
                {
                    return;
                };

                // The figure and its Glow switch to the target sprite at the same timeline point,
                // so the glow matches the new art.
                helper.ActionPool["ImageOn"] = (float duration) =>
                {
                    image.sprite = targetSprite;
                    glow.sprite = targetSprite;
                };
            };

            Action shakeS = () =>
            {
                // The (int) cast truncates, for example 2.9 becomes 2, unlike the rounding in the
                // Hulk shake.
                fromCharacter.FigureImageTransform.DOShakePosition(
                    timing["FirstShakeDuration"],
                    timing["FirstShakeStrength"],
                    (int)timing["FirstShakeVibrato"],
                    90
                );
            };

            Action shake = () =>
            {
                fromCharacter.FigureImageTransform.DOShakePosition(
                    timing["ShakeDuration"],
                    timing["ShakeStrength"],
                    (int)timing["ShakeVibrato"],
                    90
                );
            };
        }
        #endregion

        #region Infinity
        /// <summary>
        /// Dissolves every target's figure one after another, each using the same invert-material
        /// slide as the death removal.
        /// </summary>
        private new void ThanosWithInfinityGauntletTrigger(ThanosWithInfinityGauntletTriggerMessage msg)
        {
            var prefab = mTriggerData.TriggerPrefab;
            var timing = mTriggerData.Timing;

            Action disappear = () =>
            {
                // Each target appends a callback followed by an interval. With a
                // DisappearEachDelay of 0.2 and three targets, dissolves start at 0, 0.2 and 0.4.
                var seq = DOTween.Sequence();

                foreach (var slot in msg.Targets)
                {
                    // The per-iteration local is captured by the callback, so each callback
                    // dissolves its own target.
                    var character = slot.Character;

                    // Slots without a character are skipped along with their interval, so they
                    // leave no gap in the stagger.
                    if (character == null) { continue; }
                    DOTweenEx.AppendCallbackFix(seq, () =>
                    {
                        var image = character.FigureImageTransform.GetComponent<Image>();

                        // Each target gets its own Material instance, so each slide tweens
                        // independently.
                        image.material = new Material(
                            BundleResources.Load<Material>(TriggerConstant.Path_InvertMaterial)
                        );

                        DOTweenEx.ToFloat(1.1f, -0.1f, timing["DisappearDuration"], (t) =>
                        {
                            image.material.SetFloat("_Slide", t);
                        });
                    });

                    DOTweenEx.AppendIntervalFix(seq, timing["DisappearEachDelay"]);
                }
            };
        }
        #endregion
    }
}
