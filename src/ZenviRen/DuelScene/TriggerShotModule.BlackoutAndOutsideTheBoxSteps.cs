/*
 * Plays the visual effects for several duel-scene triggers. Each method spawns trigger prefabs,
 * looked up by fixed string keys, at the caster, the targets or their slots. It then places or
 * scales them and, where hits land one after another, schedules them with DOTween sequences and
 * delayed calls. The prefab and timing dictionaries come from the caller, so a key they lack
 * throws KeyNotFoundException. The Blackout methods share one Image, a Material template and a
 * tween factory whose bool chooses appearing or disappearing. The OutsideTheBox methods share one
 * PlayableDirector, which the pause and resume helpers control.
 */
using System;
using System.Collections.Generic;
using ZenviRen.Cutscene;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    internal partial class TriggerShotModule : TriggerShotModuleBase
    {
        // 블랙 멤바
        private void PlayBlackMambaTrigger(BlackMambaTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab, Vector3 pivotPos)
        {
            // These hold only the current target's values and are overwritten on each pass through
            // the loop.
            Vector3 targetPos = Vector3.zero;
            GameObject targetParticle = null;
            foreach (Slot slot in msg.Targets)
            {
                // Slots with no character are skipped, so an empty target list, or one made only
                // of empty slots, spawns no shot.
                if (slot.Character != null)
                {
                    targetPos = slot.Character.CharacterCenterTransform.position;
                    targetParticle = PlayTriggerPrefab(msg.From, prefab["Shoot"]);
                    targetParticle.transform.position = pivotPos;
                    
                    // The shot is stretched along its local Y so its length matches the distance
                    // from the pivot to the target, measured in slot heights. For example, a
                    // distance of 6 with a slot height of 2 gives a rate of 3, which triples the Y
                    // scale.
                    var dir = targetPos - pivotPos;
                    var len = dir.magnitude;
                    var defaultSize = Slot.GetSize();

                    var rate = len / defaultSize.y;
                    var myScale = targetParticle.transform.localScale;
                    targetParticle.transform.localScale = new Vector3(myScale.x, myScale.y * rate, myScale.z);
                    // LookAt aims the particle's Z axis at the target. Overriding the X angle
                    // afterwards keeps the turn that LookAt produced but sets the tilt to 90
                    // degrees.
                    targetParticle.transform.LookAt(targetPos);
                    targetParticle.transform.localEulerAngles = targetParticle.transform.localEulerAngles.OverrideX(90f);
                }
            }
        }

        private void PlayBlackMambaTriggerDebuffs(BlackMambaTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            foreach (Slot slot in msg.Targets)
            {
                // Each target gets both the Debuff and the Debuff2 effect on its character.
                PlayTriggerPrefab(slot.Character, prefab["Debuff"]);
                PlayTriggerPrefab(slot.Character, prefab["Debuff2"]);
            }
        }

        private void PlayBlackMambaTriggerDebuffsRight(BlackMambaTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            foreach (Slot slot in msg.Targets)
            {
                // This variant plays only the shared CommonDebuff effect on each target.
                PlayTriggerPrefab(slot.Character, prefab["CommonDebuff"]);
            }
        }
        
        // 샤오라오
        private void PlayShouLaoTriggerStart(ShouLaoTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            PlayTriggerPrefab(msg.From, prefab["Start"]);
        }

        private void PlayShouLaoTriggerFireWalls(ShouLaoTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing, CharacterHitData hitData)
        {
            // Each target appends a callback and then an interval, so targets burn one after
            // another, EachTargetDelay apart. With three targets and a delay of 0.3, the walls
            // appear at 0, 0.3 and 0.6 seconds.
            Sequence fireSequence = DOTween.Sequence();
            foreach (Slot slot in msg.Targets)
            {
                // The lambda captures the foreach variable. C# gives each iteration its own copy,
                // so every callback uses its own slot.
                fireSequence.AppendCallbackFix(() =>
                {
                    GameObject firefield = PlayTriggerPrefab(slot, prefab["FireField"]);

                    GameObject firewall = PlayTriggerPrefab(slot, prefab["FireWall"]);
                    // SetParent keeps world position by default, so the wall stays where the slot
                    // placed it while moving under Root.
                    firewall.transform.localScale = Vector3.one;
                    firewall.transform.SetParent(Root);

                    // Damage lands HitDelay seconds after that target's wall appears. This timer
                    // runs on its own, outside the sequence.
                    DOVirtualEx.DelayedCallFix(timing["HitDelay"], () =>
                    {
                        CharacterPlayDamaged(slot.Character, hitData, prefab["Hit"]);
                    });
                });
                
                fireSequence.AppendIntervalFix(timing["EachTargetDelay"]);
            }
        }

        private void PlayThunderBallTriggerHit(ThunderBallTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            foreach (Slot slot in msg.Targets)
            {
                // Every prefab whose key contains "Hit" plays on each target, for example both
                // "Hit" and "Hit2". The match is case-sensitive.
                foreach (string key in prefab.Keys)
                {
                    if (key.Contains("Hit"))
                        PlayTriggerPrefab(slot, prefab[key]);
                }
            }
        }

        private void SetToRootPosition(GameObject obj)
        {
            // Scale is reset before reparenting under Root. Because SetParent keeps world
            // position, the object stays where it spawned.
            obj.transform.localScale = Vector3.one;
            obj.transform.SetParent(Root);
        }

        private void PlayBlackoutTriggerStart(Character character, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing)
        {
            // Both pivots are taken from the character's billboard. The same Start prefab is then
            // spawned twice, once per side.
            Vector3 leftPivot = GetPivotPositionAt((Transform)character.BillboardTransform,
                prefab["LeftPivot"]);
            Vector3 rightPivot = GetPivotPositionAt((Transform)character.BillboardTransform,
                prefab["RightPivot"]);

            GameObject particle1 = PlayTriggerPrefab(character, prefab["Start"]);
            particle1.transform.position = leftPivot;
            // Each side is scaled uniformly by its timing entry, so a LeftSize of 1.5 gives a
            // scale of (1.5, 1.5, 1.5).
            particle1.transform.localScale = Vector3.one * timing["LeftSize"];

            GameObject particle2 = PlayTriggerPrefab(character, prefab["Start"]);
            particle2.transform.position = rightPivot;
            particle2.transform.localScale = Vector3.one * timing["RightSize"];
        }

        private void PlayBlackoutTriggerDisappear(Character character, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing, Material material, UnityEngine.UI.Image myImage, Func<bool, UnityEngine.UI.Image, float, Tween> createMaterialControlTween, Action<GameObject> setToRootPosition)
        {
            setToRootPosition(PlayTriggerPrefab(character, prefab["Particle"]));
            // A new copy of the template is assigned, so the tween animates this image's own
            // material and not the shared one.
            myImage.material = new Material(material);
            // false goes with the disappear duration, while the opponent step passes true with the
            // appear duration. The returned tween is not kept.
            createMaterialControlTween(false, myImage, timing["FirstDisappearDuration"]);
        }

        private void PlayBlackoutTriggerOpponent(BlackoutTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing, Func<bool, UnityEngine.UI.Image, float, Tween> createMaterialControlTween, UnityEngine.UI.Image myImage, Character character, Character targetCharacter)
        {
            // Subtracting (0, 0, -0.2) adds 0.2 on Z, so a target at z = 1 puts the character at z
            // = 1.2.
            character.transform.position = targetCharacter.transform.position - new Vector3(0, 0, -0.2f);
            createMaterialControlTween(true, myImage, timing["AppearBehindDuration"]);
            PlayTriggerPrefab(msg.To, prefab["OpponentStart"]);
        }

        private void RemoveBlackoutTriggerCharacters(BlackoutTriggerMessage msg)
        {
            // 비선택 캐릭터 숨기기
            foreach (var removeCharacter in msg.RemoveCharacters)
            {
                // PlayPresentation is false, so the removal is requested without its own
                // presentation.
                var newMessage = new RemoveCharacterMessage
                {
                    CardID = removeCharacter.CardId,
                    SlotEnum = removeCharacter.SlotEnum,
                    PlayPresentation = false
                };
                newMessage.Dispatch();
            }
        }

        private void PlayBlackoutTriggerPresentation(BlackoutTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing, Material material, Func<bool, UnityEngine.UI.Image, float, Tween> createMaterialControlTween, UnityEngine.UI.Image myImage, UnityEngine.UI.Image targetImage, Character character, Action<GameObject> setToRootPosition)
        {
            setToRootPosition(PlayTriggerPrefab(msg.To, prefab["Particle"]));

            // Both images get separate material copies and fade over the same
            // SecondDisappearDuration, so they vanish together.
            myImage.material = new Material(material);
            targetImage.material = new Material(material);
            createMaterialControlTween(false, myImage, timing["SecondDisappearDuration"]);
            createMaterialControlTween(false, targetImage, timing["SecondDisappearDuration"]);

            // The pivot comes from the caster's billboard, while the particle is spawned for
            // msg.To and then moved to that world position.
            Vector3 tRelativePos = GetPivotPositionAt((Transform) character.BillboardTransform, prefab["2ndPivot"]);
            GameObject tParticle2 = PlayTriggerPrefab(msg.To, prefab["2ndStart"]);
            tParticle2.transform.position = tRelativePos;
        }
        
        // 프록시마 미드나이트
        private void PlayProximaMidnight(ProximaTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            GameObject tScan1 = PlayTriggerPrefab(msg.From, prefab["Scan1"]);
            var tContainer = tScan1.GetComponent<MainTextureTargetContainer>();

            // The container on Scan1 is optional. When it is present, it receives the caster's
            // billboard image; otherwise Scan1 plays as it is.
            if (tContainer != null)
            {
                tContainer.ApplyBillboardImage(msg.From.Character);
            }
            
            PlayTriggerPrefab(msg.From, prefab["Scan2"]);
        }

        private void PauseOutsideTheBoxHelper(PlayableDirector helper)
        {
            helper.Pause();
        }

        private void ResumeOutsideTheBoxHelper(PlayableDirector helper)
        {
            helper.Play();
        }

        private void PlayOutsideTheBoxTypingTalkAndSpeechBubble(OutsideTheBoxTriggerMessage msg, Dictionary<string, float> timing, PlayableDirector helper, SpeechBubble speechBubble)
        {
            speechBubble.SetActive(true);
            
            // The bubble is reparented under the helper, then its local position, scale and
            // rotation are reset. This makes the two timing offsets relative to the helper; Z
            // stays 0.
            speechBubble.transform.SetParent(helper.transform);
            speechBubble.transform.localPosition = new Vector3(timing["SpeechOffsetX"], timing["SpeechOffsetY"]);
            speechBubble.transform.localScale = Vector3.one;
            speechBubble.transform.localEulerAngles = Vector3.zero;
            
            // GetOrAddComponent reuses an existing Canvas on repeated calls. The override sorting
            // order of 100 draws the bubble above canvases with a lower order.
            var canvas = speechBubble.GetOrAddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 100;

            // The second argument is passed empty, and the helper's GameObject is given as the
            // bubble's last argument.
            speechBubble.Initialize(SpeechBubbleType.Talk, string.Empty, msg.MsgText, helper.gameObject);
            speechBubble.PlayAppearance();
        }

        private void PlayOutsideTheBoxTypingTalkAndSpeechBubbleFinish(SpeechBubble speechBubble)
        {
            // This is the counterpart of the appearance call and must follow it on the same
            // bubble.
            speechBubble.PlayDisappearance();
        }

        private void PlayOutsideTheBoxCardTalk(GameObject cardObj, Dictionary<string, float> timing, Dictionary<string, Ease> easing)
        {
            // The rotation and the move are separate tweens, so the card turns to 180 degrees on Y
            // while it rises.
            ZenviRen.Presentation.Holder.Add(
                cardObj.transform.DOLocalRotate(
                    new Vector3(0, 180, 0),
                    timing["RotateDuration"]
                ));

            // SetRelative makes MoveYDistance an offset, so a card at local y = 2 with a distance
            // of 0.5 ends at 2.5.
            ZenviRen.Presentation.Holder.Add(
                cardObj.transform
                    .DOLocalMoveY(timing["MoveYDistance"], timing["MoveYDuration"])
                    .SetRelative()
                    .SetEase(easing["MoveYEasing"])
            );
        }
        
        // 울트론 스타일
        private void PlayUltronStyleDistributedProcessingTriggerHit(UltronStyleDistributedProcessingTriggerMessage msg, Dictionary<string, float> timing, Dictionary<string, TriggerPrefab> prefab)
        {
            // The interval is appended before each callback, so even the first beam waits. With a
            // BeamDelay of 0.2, beams fire at 0.2, 0.4 and 0.6 seconds.
            Sequence beamSequence = DOTween.Sequence();
            foreach (Slot slot in msg.Targets)
            {
                beamSequence.AppendIntervalFix(timing["BeamDelay"]);

                beamSequence.AppendCallbackFix(() =>
                {
                    PlayTriggerPrefab(slot, prefab["Beam"]);
                    // Both hit effects and the damage follow each beam by HitDelay.
                    DOVirtualEx.DelayedCallFix(timing["HitDelay"], () =>
                    {
                        PlayTriggerPrefab(slot, prefab["Hit1"]);
                        PlayTriggerPrefab(slot, prefab["Hit2"]);

                        // Damage uses the trigger's own HitData, and no hit prefab is passed.
                        CharacterPlayDamaged(slot.Character, msg.Trigger.HitData);
                    });
                });
            }
        }
        
        // 토르
        private void PlayThunderGodsDescentTriggerStart(ThunderGodsDescentTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            PlayTriggerPrefab(msg.From, prefab["Storm"]);
        }

        private void PlayThunderGodsDescentTriggerThunders(ThunderGodsDescentTriggerMessage msg, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, float> timing, Material material)
        {
            // The Thunder prefab plays once at the caster.
            PlayTriggerPrefab(msg.From, prefab["Thunder"]);
        }
    }
}
