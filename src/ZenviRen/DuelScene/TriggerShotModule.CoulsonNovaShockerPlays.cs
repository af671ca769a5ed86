/*
 * Plays the on-screen part of several card triggers in a duel. Each handler gets a message with a
 * source slot and target slots, looks up that trigger's prefabs by type key, spawns effects on
 * character or slot transforms and calls CharacterPlayDamaged on the targets. Five handlers are
 * bound by TriggerInvoke attributes at animation play, one overrides the base class, and the
 * private helpers take prefab and timing dictionaries their callers have already built. DOTween
 * sequences set the timing, so in PlayGravityMineFloat and ElectroTrigger the damage lands after
 * the tweens finish, not at once.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.Video;

using Melvezo;

using DG;
using DG.Tweening;


using IxmeZa;

using ZenviRen.Data;
using ZenviRen.CommonTools;
using ZenviRen.Presentation;
using ZenviRen.AssetBundle;
using static ZenviRen.Tutorial;

#endregion

namespace ZenviRen.DuelScene
{
    internal partial class TriggerShotModule : TriggerShotModuleBase
    {
        /// <summary>
        /// Lifts each occupied target's character through a chain of world-Y tweens, then drops it
        /// and plays smoke, hit and damage when it lands. Heights come from timing keys; durations
        /// and eases come from the message. Empty slots are skipped, so targets without characters
        /// get nothing.
        /// </summary>
        private void PlayGravityMineFloat(GravityMineMessage msg, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing)
        {
            foreach (Slot slot in msg.Targets)
            {
                Character character = slot.Character;
                if (character == null)
                    continue;

                // Each character gets its own random tilt of up to 15 degrees per axis, so the
                // targets don't sway in unison.
                Vector3 rotation = new Vector3(UnityEngine.Random.Range(-15f, 15f), UnityEngine.Random.Range(-15f, 15f), UnityEngine.Random.Range(-15f, 15f));
                Sequence sequence = DOTween.Sequence();

                // This tween sits outside the sequence and lasts float plus stay, so the tilt
                // plays alongside the first two moves.
                character.transform.DOLocalRotate(rotation, msg.FloatDuration + msg.StayDuration, RotateMode.Fast);
                sequence.Append(character.transform.DOMoveY(timing["FirstFloatHeight"], msg.FloatDuration, false).SetEase(msg.FloatEasing));
                sequence.Append(character.transform.DOMoveY(timing["SecondFloatHeight"], msg.StayDuration, false).SetEase(msg.StayEasing));
                sequence.Append(character.transform.DOMoveY(timing["LastFloatHeight"], msg.UpDuration, false).SetEase(msg.UpEasing));
                sequence.AppendIntervalFix(timing["LastFloatHoldingTime"]);
                // The drop always ends at world Y 0, whatever height the character started from.
                sequence.Append(character.transform.DOMoveY(0f, msg.DownDuration, false).SetEase(msg.DownEasing));
                // Join starts the 0.1 second untilt together with the drop, so the character lands
                // upright.
                sequence.Join(character.transform.DOLocalRotate(Vector3.zero, 0.1f, RotateMode.Fast));
                // The foreach variables are fresh on each pass, so each callback damages its own
                // slot and character after that character's drop ends.
                sequence.AppendCallbackFix(() =>
                {
                    PlayTriggerPrefab(slot, prefab["SmokeSlot"], null);
                    PlayTriggerPrefab(slot, prefab["Hit"], null);
                    CharacterPlayDamaged(character, msg.Trigger.HitData, null);
                });
            }
        }

        /// <summary>
        /// Copies the world pose once without parenting, so obj does not follow the billboard if it
        /// moves later.
        /// </summary>
        private static void AlignToBillboard(GameObject obj, Character character)
        {
            obj.transform.position = character.BillboardTransform.position;
            obj.transform.rotation = character.BillboardTransform.rotation;
        }

        /// <summary>
        /// Plays the change effect at the source's center, a slot effect on each target and then
        /// the noise effect on each target character.
        /// </summary>
        [TriggerInvoke("TriggerShotCoulson", TriggerInvokeAt.ANIMATION_PLAY)]
        public void CoulsonSwapAnimation(CoulsonSwapMessage msg)
        {
            Character fromCharacter = msg.From.Character;

            EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Coulson_Cahnge", fromCharacter.CharacterCenterTransform, true);

            foreach (Slot slot in msg.Targets)
            {
                GameObject effect = EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Coulson_SlotChange", slot.transform, true);
                // Moving the effect under Root keeps it from being tied to the slot transform.
                effect.transform.SetParent(Root);
            }

            // This loop reads slot.Character with no null check, so every target slot must hold a
            // character.
            foreach (Slot slot in msg.Targets)
            {
                Character character = slot.Character;
                string characterName = slot.Character.Card.Name;
                EffectFactory.NoiseCharacter(character.CharacterCenterTransform, characterName);
            }
        }

        /// <summary>
        /// The shield must carry a ProjectileController, because the result of GetComponent is used
        /// without a check.
        /// </summary>
        private static void CompleteCaptainAmericaShield(GameObject shield, Image characterImage, Sprite originalSprite)
        {
            ProjectileController projectile = shield.GetComponent<ProjectileController>();
            projectile.CompleteAction();
            characterImage.sprite = originalSprite;
        }

        private void DamageCaptainAmericaTarget(CaptainAmericaTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab, Character targetCharacter)
        {
            CharacterPlayDamaged(targetCharacter, msg.Trigger.HitData, prefab["Hit"]);
        }

        /// <summary>
        /// Plays the start effect on the source billboard, then one beam per target stretched to
        /// reach it, then damage. The damage runs in its own later loop, so every beam is placed
        /// before any hit plays.
        /// </summary>
        [TriggerInvoke("RichardTrigger", TriggerInvokeAt.ANIMATION_PLAY)]
        public void NovaRichardTrigger(NovaRichardTriggerMessage msg)
        {
            Character character = msg.From.Character;
            Dictionary<string, TriggerPrefab> prefab = GetTriggerAssets(msg.From.Character.Card.Name, msg.Trigger);

            EffectTool.PlayOnce(prefab["Start"].Prefab, character.BillboardTransform, true);

            var characterList = GetCharacterFromTargetSlots(msg.Targets);

            foreach (var targetCharacter in characterList)
            {
                Vector3 direction = targetCharacter.transform.position - msg.From.transform.position;
                float distance = direction.magnitude;
                Vector2 size = Slot.GetSize();
                // Distance is measured in slot heights, so a target two slot heights away gives
                // scaleDistance 2 and the beam parts stretch twofold.
                float scaleDistance = distance / size.y;

                GameObject effect = EffectTool.PlayOnce(prefab["Beam"].Prefab, msg.From.transform, true);
                // The scale is reset before SetParent. SetParent keeps the world transform, so the
                // beam stays where it spawned after moving under Root.
                effect.transform.localScale = Vector3.one;
                effect.transform.SetParent(Root);

                GameObject helixObject = effect.FindChildByName("Fx_Deul_NovaBeam_Helix");
                GameObject scaleObject = effect.FindChildByName("Fx_Duel_NovaBeam_Scale");

                // The helix stretches along local Z, while the scale and caustic children stretch
                // along Y.
                helixObject.transform.localScale = helixObject.transform.localScale.OverrideZ(scaleDistance);
                scaleObject.transform.localScale = scaleObject.transform.localScale.OverrideY(scaleDistance);

                GameObject secondScaleObject = effect.FindChildByName("Fx_Deul_NovaBeam_Center_Caustic");
                secondScaleObject.transform.localScale = secondScaleObject.transform.localScale.OverrideY(scaleDistance);

                effect.transform.LookAt(targetCharacter.transform);

                Vector3 euler = effect.transform.localEulerAngles;
                // LookAt aims the beam at the target. Then only the local X angle is forced to 90,
                // and the Y and Z from LookAt are kept.
                effect.transform.localEulerAngles = euler.OverrideX(90.0f);
            }

            foreach (var targetCharacter in characterList)
            {
                CharacterPlayDamaged(targetCharacter, msg.Trigger.HitData, prefab["Hit"]);
            }
        }

        [TriggerInvoke("NightmareTrigger", TriggerInvokeAt.ANIMATION_PLAY)]
        public void NightmareTrigger(NightmareTriggerMessage msg)
        {
            Character character = msg.From.Character;

            // Builds the prefab map straight from the table rows that match the trigger name,
            // keyed by Type. ToDictionary throws if two rows share a Type, and the lookups below
            // throw if Start or SlotEffect is missing. This handler deals no damage.
            Dictionary<string, TriggerPrefab> Prefabs = DataTable.TriggerPrefab.Where(arg => arg.Name == msg.Trigger.Name).ToDictionary(arg => arg.Type, arg => arg);

            TriggerPrefab startPrefab = Prefabs["Start"];
            TriggerPrefab slotEffectPrefab = Prefabs["SlotEffect"];

            EffectTool.PlayOnce(startPrefab.Prefab, character.CharacterCenterTransform, true);

            foreach (var target in msg.Targets)
            {
                EffectTool.PlayOnce(slotEffectPrefab.Prefab, target.transform, true);
            }
        }

        [TriggerInvoke("FrostGiantTrigger", TriggerInvokeAt.ANIMATION_PLAY)]
        public void NewFrostGiantTrigger(FrostGiantBerserkerTriggerMessage msg)
        {
            Character character = msg.From.Character;
            Dictionary<string, TriggerPrefab> prefab = GetTriggerAssets(msg.From.Character.Card.Name, msg.Trigger);

            // If the source is left of the target, RightSlash plays: from column 1 to column 3
            // picks RightSlash. Equal columns fall through to LeftSlash.
            if (msg.From.Column < msg.Target.Column)
            {
                PlayTriggerPrefab(character, prefab["RightSlash"]);
            }
            else
            {
                PlayTriggerPrefab(character, prefab["LeftSlash"]);
            }

            CharacterPlayDamaged(msg.Target.Character, msg.Trigger.HitData, prefab["Hit"]);
        }

        [TriggerInvoke("DandyTrigger", TriggerInvokeAt.ANIMATION_PLAY)]
        public void ShockerNew_Trigger(ShockerTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = GetTriggerAssets(msg.From.Character.Card.Name, msg.Trigger);
            Slot from = msg.From;
            Slot target = msg.To;

            // 發射位置特效
            GameObject startEffect = EffectTool.PlayOnce(prefab["Start"].Prefab, from.Character.BillboardTransform, true);
            startEffect.SetActive(true);

            // The shot is placed under Root and moved to the source slot's position, so it does
            // not follow the source character.
            GameObject shootEffect = EffectTool.PlayOnce(prefab["Shoot"].Prefab, Root, true);
            shootEffect.SetActive(true);
            shootEffect.transform.position = from.transform.position;
            // This fixed scale is not uniform. Like the Nova beam, the shot is then aimed with
            // LookAt, and its local X angle is forced to 90.
            shootEffect.transform.localScale = new Vector3(0.85f, 0.8f, 0.6f);
            shootEffect.transform.LookAt(target.transform);

            Vector3 euler = shootEffect.transform.localEulerAngles;
            shootEffect.transform.localEulerAngles = euler.OverrideX(90.0f);

            // Damage plays at once here, with no delay for the shot to travel.
            CharacterPlayDamaged(target.Character, msg.Trigger.HitData);

            // 爆炸特效
            GameObject hitEffect = EffectTool.PlayOnce(prefab["Hit"].Prefab, target.Character.BillboardTransform, true);
            hitEffect.SetActive(true);
        }

        public override void ElectroTrigger(ElectroTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = GetTriggerAssets(msg.From.Character.Card.Name, msg.Trigger);

            // Creates the start effect at both pivots. ShootAtPivot later uses the same pivot
            // prefabs to fire from them.
            CreateAtPivot(prefab["LeftPivot"].Prefab, prefab["Start"].Prefab, msg.From);
            CreateAtPivot(prefab["RightPivot"].Prefab, prefab["Start"].Prefab, msg.From);

            // OnStart runs when this sequence starts playing, so both shots fire at that point,
            // not after TIME_TRIGGER_PIVOT_ON has passed.
            DOTween.Sequence().AppendInterval(TIME_TRIGGER_PIVOT_ON).OnStart(() =>
            {
                ShootAtPivot(prefab["LeftPivot"].Prefab, prefab["Shoot"].Prefab, msg.From, msg.Target);
                ShootAtPivot(prefab["RightPivot"].Prefab, prefab["Shoot"].Prefab, msg.From, msg.Target);
            });

            // This second sequence runs on its own. Damage and the hit effect come only after
            // TIME_TRIGGER_ELECRTO_FOLLOW has fully passed.
            DOTween.Sequence().AppendInterval(TIME_TRIGGER_ELECRTO_FOLLOW).OnComplete(() =>
            {
                CharacterPlayDamaged(msg.Target.Character, msg.Trigger.HitData);

                var effect = EffectTool.PlayOnce(prefab["Hit"].Prefab, msg.Target.Character.BillboardTransform, true);
                effect.SetActive(true);
            });
        }

        /// <summary>
        /// Plays a director timeline on the character's billboard and puts the billboard sprite of
        /// sourceName's card into its mask image. Then it plays the slot effect at the source and
        /// shakes the character.
        /// </summary>
        private static void PlayBlackPantherEffect(BlackPantherTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing, Character character, string sourceName)
        {
            PlayableDirectorHelper director = DirectorTool.PlayOnce(prefab["Effect"].Prefab, character.BillboardTransform, null, null, true);
            Image maskImage = director.transform.FindChildByName<Image>("Fx_Image_Mask");

            maskImage.sprite = AssetBundleManager.LoadCardAsset<Sprite>(sourceName, "billboard");
            EffectTool.PlayOnce(prefab["SlotEffect"].Prefab, msg.From.transform, true);
            // The arguments are duration, strength, vibrato, randomness 90, no snapping and fade
            // out. The vibrato value is rounded: 9.7 becomes 10.
            character.transform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], Mathf.RoundToInt(timing["ShakeVibrato"]), 90f, false, true);
        }

        private static void PlayRhinoStart(Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing, Character character)
        {
            EffectTool.PlayOnce(prefab["Start"].Prefab, character.BillboardTransform, true);
            // This shakes FigureTransform, not the whole character, and the cast truncates the
            // vibrato: 9.7 becomes 9 here.
            character.FigureTransform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], (int)timing["ShakeVibrato"], 90f, false, true);
        }

        private static void PlayRhinoSpeedline(RhinoPrePresentationTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab, Character character)
        {
            Character targetCharacter = msg.FirstTarget.Character;

            GameObject speedline = EffectTool.PlayOnce(prefab["Speedline"].Prefab, character.transform, true);
            GameObject secondSpeedline = EffectTool.PlayOnce(prefab["Speedline"].Prefab, character.transform, true);

            Vector3 direction = (targetCharacter.transform.position - speedline.transform.position).normalized;
            // A unit direction is halved and shifted back on Z, then scaled to degrees. For
            // example, (1,0,0) becomes (0.5,0,-0.5), which gives the Euler angles (90,0,-90).
            direction = direction / 2f - new Vector3(0f, 0f, 0.5f);

            Vector3 euler = direction * 180f;
            speedline.transform.localEulerAngles = euler;
            // The second speedline keeps the same X and Z angles, with a fixed Y angle and a small
            // fixed offset along local X.
            secondSpeedline.transform.localEulerAngles = euler.OverrideY(-44.65f);
            secondSpeedline.transform.localPosition = new Vector3(-0.296f, 0f, 0f);
        }
    }
}
