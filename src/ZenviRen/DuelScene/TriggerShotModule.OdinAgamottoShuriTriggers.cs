using UnityEngine;
using System.Collections.Generic;
using ZenviRen.Presentation;
using ZenviRen.Data;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Rendering;
using Sirenix.Utilities;
using static Melvezo.Reflection;
using ZenviRen.AssetBundle;
using Melvezo;
using IxmeZa;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    partial class TriggerShotModule : TriggerShotModuleBase
    {
        [Handler]
        void OnHandle(ShadowStrikeTriggerMessage msg)
        {
            // Every key read from these tables in this handler must exist in the trigger data. A
            // missing entry throws KeyNotFoundException, either here or inside the timer callback
            // when it fires.
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;

            // Each stage runs on its own timer from the moment of handling, not after the previous
            // stage. The visual order therefore comes entirely from the timing values.
            IxmeZa.DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["Start"], null);
                PlayTriggerPrefab(msg.From, prefab["EndLoopCon"], null);
			}, false);

            IxmeZa.DOVirtualEx.DelayedCallFix(timing["ColorFadeStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["ColorFadeStart"], null);
                PlayTriggerPrefab(msg.From, prefab["ColorFadeEnd"], null);
			}, false);

            IxmeZa.DOVirtualEx.DelayedCallFix(timing["CardAttackStartTime"], () =>
            {

                var start = PlayTriggerPrefab(msg.From, prefab["LeaderCard"], null);
                var start2 =PlayTriggerPrefab(msg.From, prefab["LeaderCard2"], null);
                // Sorting order 10 draws both leader card copies above default-ordered sprites.
                start.GetOrAddComponent<SortingGroup>().sortingOrder = 10;
                start2.GetOrAddComponent<SortingGroup>().sortingOrder = 10;
                // The source character is hidden while the leader card copies play. Nothing
                // restores it except the destroy step, so DestroyStartTime must come after
                // CardAttackStartTime in the data.
                msg.From.gameObject.SetActive(false);
			}, false);

            IxmeZa.DOVirtualEx.DelayedCallFix(timing["ShakeStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["Glitch"], null);
                PlayTriggerPrefab(msg.From, prefab["Tool1"], null);
                PlayTriggerPrefab(msg.From, prefab["Tool2"], null);
			}, false);

            IxmeZa.DOVirtualEx.DelayedCallFix(timing["DestroyStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["Destroy"], null);
                // The object is reactivated just before it is destroyed, so the destroy runs on an
                // active object.
                msg.From.gameObject.SetActive(true);
                msg.From.gameObject.Destroy();
			}, false);


        }

        [Handler]
        void OnHandle(ShadowStrikeLeaderTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = null;
            // With no leader targets, nothing plays and no damage reaction is triggered.
            if (msg.LeaderTargets.Count <= 0) return;
            prefab = msg.Trigger.TriggerPrefab;

            foreach (var leader in msg.LeaderTargets)
            {
                GameObject tmp = PlayTriggerPrefab(leader, prefab["LeaderAttack"], null);

                var sortingGroup = tmp.GetOrAddComponent<UnityEngine.Rendering.SortingGroup>();
                // Only the owning player's effect is raised to order 10; the opponent's stays at
                // 0.
                sortingGroup.sortingOrder = msg.IsFromMyPlayer ? 10 : 0;

                leader.PlayDamaged(string.Empty, false, false);
            }

        }
        [Handler]
        void OnHandle(ManApeTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            CharacterHitData hitData = msg.Trigger.HitData;
            Vector3 fromPos = msg.From.transform.position;
            Vector3 targetPos = msg.Target.transform.position;
            Vector3 direction = targetPos - fromPos;
            Vector3 directionNormalized = direction.normalized;
            float dotProduct = Vector3.Dot(directionNormalized, Vector3.forward);
            // The dot product with world forward lies in [-1, 1], so this maps it to a Y rotation
            // in [0, 180]. A target straight ahead (dot 1) gives 180, one straight behind (dot -1)
            // gives 0, and one to the side (dot 0) gives 90. If both positions coincide, the
            // normalized vector is zero, so the dot is 0 and the rotation is 90.
            float rotate = (dotProduct + 1) / 2 * 180;

            var self = PlayTriggerPrefab(msg.From, prefab["Self"], null);
            var selfRotate = self.transform.localEulerAngles;
            self.transform.localEulerAngles = selfRotate.OverrideY(rotate);

            // The hit and damage particles share one delay, so they land together on the target.
            DOVirtualEx.DelayedCallFix(timing["HitDelay"], () =>
            {
                CharacterPlayDamaged(msg.Target.Character, hitData, prefab["Hit"]);
                CharacterPlayDamaged(msg.Target.Character, hitData, prefab["Damage"]);
            }, false);
        }

        [Handler]
        void OnHandle(NovaBreakBattleLineTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;

            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;

            List<Slot> effectTargets = new List<Slot>();
            effectTargets.AddRange(msg.Targets);
            // The source slot is added after the targets, so it receives the same start and end
            // effects last. The list is built now, so the timer sees the targets as they were when
            // the message arrived.
            effectTargets.Add(msg.From);
            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {
                foreach (var item in effectTargets)
                {
                    PlayTriggerPrefab(item, prefab["Start"], null);
                    PlayTriggerPrefab(item, prefab["End"], null);
                }
            }, false);

            DOVirtualEx.DelayedCallFix(timing["NoiseStartTime"], () =>
             {
                 PlayTriggerPrefab(msg.From, prefab["Noise"], null);
             }, false);
        }

        [Handler]
        void OnHandle(UltronSummonBotOnHitTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            // Copy-from, copy-to and the buff are independent timers; their visual order comes
            // only from the timing data.
            DOVirtualEx.DelayedCallFix(timing["CopyFromStartTime"], () =>
            {
                CharacterPlayDamaged(msg.From.Character, msg.Trigger.HitData, prefab["CopyFrom"]);
            }, false);

            DOVirtualEx.DelayedCallFix(timing["CopyToStartTime"], () =>
            {
                CharacterPlayDamaged(msg.Target.Character, msg.Trigger.HitData, prefab["CopyTo"]);
            }, false);

            DOVirtualEx.DelayedCallFix(timing["BuffStartTime"], () =>
            {
                PlayTriggerPrefab(msg.Target, prefab["Buff"], null);
            }, false);
        }

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: drives another game's battle model (MonoSingleton<PlayerManager>, PokeMonBattleManager, BattleSceneDirector, Character.Leader.CardLeaderParameter, ActionTriggerPresenterTransform).
        [Handler]
        void OnHandle(OdinBattleLineTauntTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            var easing = msg.Trigger.TriggerEasing;

            Character character = msg.From.Character;

            // A slot with no character skips the whole sequence, so none of the timers are
            // scheduled.
            if (character == null) return;

            // The card name is read once, up front. The noise timer then picks the special variant
            // even if the slot's character changes before it fires.
            string cardName = character.Card.Name;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["Start00"], null);
                PlayTriggerPrefab(msg.From, prefab["Start01"], null);
                GameObject obj = PlayTriggerPrefab(msg.From, prefab["Machigai00"], null);

                // The tappable object is wired only on the in-turn player's side. Touching it
                // sends the "Start" dialog message and then destroys the object. On the other
                // side, the object just plays out.
                if (IxmeZa.MonoSingleton<PlayerManager>.instance.DuelPlayerManager.InTurnPlayerType == DataCtrl.PlayerType.myPlayer)
                {
                    PokeMonBattleManager.instance.CheckMachigaiPokeMonster();

                    IxmeZa.MonoSingleton<BattleSceneDirector>.instance.BattleSceneEffect.MachigaiPokemonTouchEvent(obj.transform, () =>
                    {
                        LocalMessageDispatcher.SendMessage(new MachigaiTouchMessage() { DialogType = "Start" });
                        obj.Destroy();
                    });
                }
            }, false);

            DOVirtualEx.DelayedCallFix(timing["NoiseCharacterStartTime"], () =>
            {
                // This card uses its own noise assets. The return keeps the default noise from
                // also playing.
                if (cardName == "Ptk_Ixtal")
                {
                    PlayTriggerPrefab(msg.From, prefab["Noise00_sp_002"], null);
                    PlayTriggerPrefab(msg.From, prefab["Noise01_sp_002"], null);
                    return;
                }
                PlayTriggerPrefab(msg.From, prefab["Noise00"], null);
                PlayTriggerPrefab(msg.From, prefab["Noise01"], null);
            }, false);

            DOVirtualEx.DelayedCallFix(timing["OdinOffStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["OdinOff"], null);
                PlayTriggerPrefab(msg.From.Character.FigureImageTransform, prefab["GlitchObjectOff"], null);
            }, false);

            DOVirtualEx.DelayedCallFix(timing["LeaderOutStartTime"], () =>
            {
                Leader leader = msg.From.Character.Leader;
                GameObject taunt = leader.CardLeaderParameter.TauntObject;
                // The taunt marker is removed only if the leader has one; a missing marker is
                // simply skipped.
                if (taunt != null)
                {
                    taunt.gameObject.Destroy();
                }

                PlayTriggerPrefab(msg.From, prefab["LeaderOut"], null);
                PlayTriggerPrefab(msg.From.Character.ActionTriggerPresenterTransform, prefab["LeaderOutLocal"], null);
                PlayTriggerPrefab(msg.From.Character.ActionTriggerPresenterTransform, prefab["LeaderOutLocalCard01"], null);
            }, false);


            DOVirtualEx.DelayedCallFix(timing["ChangeLeaderStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["ChangeLeader"], null);
            }, false);

            DOVirtualEx.DelayedCallFix(timing["NoiseLeaderStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["Noise02"], null);
                PlayTriggerPrefab(msg.From, prefab["Noise03"], null);
            }, false);
        }
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: plays on Character.ActionTriggerPresenterTransform and by Transform, a leader-presenter model this code does not hold (pair of the taunt handler).
        [Handler]
        void OnHandle(OdinBattleLineTauntResolveTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            var easing = msg.Trigger.TriggerEasing;

            Character character = msg.From.Character;

            // A slot with no character skips the whole resolve sequence, so none of the timers are
            // scheduled.
            if (character == null) return;

            string cardName = character.Card.Name;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["Start"], null);
            }, false);

            DOVirtualEx.DelayedCallFix(timing["NoiseCharacterStartTime"], () =>
            {
                // This is the same per-card noise override as in the taunt handler, here for the
                // resolve step.
                if (cardName == "Ptk_Ixtal")
                {
                    PlayTriggerPrefab(msg.From, prefab["Noise00_sp_002"], null);
                    return;
                }
                PlayTriggerPrefab(msg.From, prefab["Noise00"], null);
            }, false);



            DOVirtualEx.DelayedCallFix(timing["OdinOnStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["OdinOn"], null);
                PlayTriggerPrefab(msg.From.Character.FigureImageTransform, prefab["GlitchObjectOn"], null);
            }, false);

            DOVirtualEx.DelayedCallFix(timing["ChangeLeaderStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["ChangeLeader"], null);
            }, false);

            DOVirtualEx.DelayedCallFix(timing["NoiseLeaderStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["Noise01"], null);
                PlayTriggerPrefab(msg.From, prefab["Noise02"], null);
            }, false);

            DOVirtualEx.DelayedCallFix(timing["LeaderOutStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["LeaderOut"], null);
                PlayTriggerPrefab(msg.From.Character.ActionTriggerPresenterTransform, prefab["LeaderOutLocal"], null);
                PlayTriggerPrefab(msg.From.Character.ActionTriggerPresenterTransform, prefab["LeaderOutLocalCard01"], null);
            }, false);


            DOVirtualEx.DelayedCallFix(timing["ShakeStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["DGlitch"], null);
                // The vibrato is stored as a float in the timing table and truncated to int, so a
                // value like 10.9 shakes 10 times.
                msg.From.Character.FigureImageTransform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], (int)timing["ShakeVibrato"]);
            }, false);
        }
#endif

        [Handler]
        void OnHandle(AgamottoSummonTokenTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            var easing = msg.Trigger.TriggerEasing;

            foreach (var item in msg.Targets)
            {
                // Target characters are hidden immediately, before any timer fires. The clone
                // combine handler shows them again at its RemoveStartTime.
                if (item.Character)
                {
                    item.Character.transform.SetActive(false);
                }
            }

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["Start"], null);


            }, false);
            DOVirtualEx.DelayedCallFix(timing["GlowStartTime"], () =>
            {
                foreach (var item in msg.Targets)
                {
                    PlayTriggerPrefab(item, prefab["Glow"], null);
                }
            }, false);


            // The end effect is tied to the trigger's total duration rather than to a timing key.
            DOVirtualEx.DelayedCallFix(msg.Trigger.Duration, () =>
            {
                PlayTriggerPrefab(msg.From, prefab["End"], null);
            }, false);
        }

        [Handler]
        void OnHandle(AgamottoCloneCombineTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            var easing = msg.Trigger.TriggerEasing;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["Effect"], null);
            }, false);

            DOVirtualEx.DelayedCallFix(timing["RemoveStartTime"], () =>
            {
                foreach (var item in msg.Targets)
                {
                    // This shows the characters hidden by the summon-token handler. It assumes
                    // every target has a character, unlike the summon handler's check.
                    item.Character.transform.SetActive(true);
                }
            }, false);

            DOVirtualEx.DelayedCallFix(timing["GlowStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["Glow"], null);
            }, false);

            DOVirtualEx.DelayedCallFix(msg.Trigger.Duration, () =>
            {
                PlayTriggerPrefab(msg.From, prefab["End"], null);
            }, false);
        }

        [Handler]
        void OnHandle(ShuriBeamTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;

            Character character = msg.From.Character;

            // Both the start effect and every beam share this reset, so all of them start at the
            // slot origin with unit scale before one side is mirrored.
            System.Action<GameObject, bool> beamCommonSetting = (act, isFirst) =>
            {
                act.transform.localPosition = new Vector3(0, 0, 0);
                act.transform.localScale = Vector3.one;
                // The first side mirrors its "R" child and the other side mirrors "L". The beam is
                // then aimed from the opposite, unmirrored child (see the loop below), so swapping
                // these names breaks both the aim and the stretch.
                act.FindChildByName(isFirst ? "R" : "L").transform.localScale = new Vector3(-1f, 1f, 1f);
            };

            // A slot with no character returns before the shake, beams or any damage.
            if (character == null) return;

            character.FigureImageTransform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], (int)timing["ShakeVibrato"]);

            var start = PlayTriggerPrefab(msg.From, prefab["Start"], null);
            beamCommonSetting(start, msg.IsFirst);

            foreach (Slot slot in msg.Targets)
            {
                Character targetCharacter = slot.Character;

                // Targets without a character get no beam, damage or hit effect.
                if (targetCharacter == null) continue;

                Vector3 targetPosition = targetCharacter.CharacterCenterTransform.position;

                var beam = PlayTriggerPrefab(msg.From, prefab["Beam"], null);
                beamCommonSetting(beam, msg.IsFirst);

                // This is the child left unmirrored by beamCommonSetting, so the rotation and Y
                // scale applied below act on unflipped axes.
                GameObject target = beam.FindChildByName(msg.IsFirst ? "L" : "R");
                Vector3 beamPosition = target.transform.position;

                var effectRotationHelper = target.GetComponent<EffectRotationHelper>();
                effectRotationHelper.Process(beamPosition, targetPosition);

                float distance = Vector3.Distance(beamPosition, targetPosition);

                Vector2 size = Slot.GetSize();

                // The beam child's Y scale stretches it to reach the target, measured in slot
                // heights. For example, a distance of 3 with size.y of 1.5 gives a scale of 2.
                // This assumes the unscaled beam art is one slot tall.
                float onPlayerToTargetBeamScaleY = distance / size.y;

                target.transform.localScale = new Vector3(1f, onPlayerToTargetBeamScaleY, 1f);

                CharacterPlayDamaged(targetCharacter, msg.Trigger.HitData, null);
                PlayTriggerPrefab(slot, prefab["Hit"], null);
            }
        }

        [Handler]
        void OnHandle(CarnageDrainHpsTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;

            Character character = msg.From.Character;

            // A slot with no character returns before any timer is scheduled.
            if (character == null) return;

            DOVirtualEx.DelayedCallFix(timing["ShakeStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["Hand"], null);
            }, false);

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["Effect"], null);
            }, false);

            DOVirtualEx.DelayedCallFix(timing["PieceStartTime"], () =>
            {
                foreach (Slot slot in msg.Targets)
                {
                    Character aroundCharacter = slot.Character;

                    if (aroundCharacter == null) continue;

                    CharacterPlayDamaged(aroundCharacter, msg.Trigger.HitData, null);
                    // The "Effect" prefab plays once at EffectStartTime, then again on the source
                    // for every target that has a character. For example, three damaged neighbours
                    // give four plays in total.
                    PlayTriggerPrefab(msg.From, prefab["Effect"], null);
                    PlayTriggerPrefab(slot, prefab["Hit"], null);
                }
            }, false);
        }

        [Handler]
        void OnHandle(MsGalleniaAttackSideTriggerMessage msg)
        {
            TriggerPrefab prefab;
            float stutterWait;
            Dictionary<string, TriggerPrefab> mskPrefab = msg.Prefab;
            Dictionary<string, float> mskTiming = msg.Timing;

            Vector3 fromPosition;
            Vector3 targetPosition;
            float angle;
            bool isDirectionRight;

            fromPosition = msg.From.transform.position;
            targetPosition = msg.TargetPosition;

            angle = CalculateXZPlaneAngle(fromPosition, targetPosition);

            // Angles below 135 count as facing right. That angle picks both the right or left
            // prefab and the matching sprite recovery delay, so the two always stay paired.
            isDirectionRight = angle < 135;

            prefab = isDirectionRight ? mskPrefab["Right"] : mskPrefab["Left"];
            stutterWait = isDirectionRight ? mskTiming["RecoverSpriteRight"] : mskTiming["RecoverSpriteLeft"];

            Character character = msg.From.Character;

            // A slot with no character returns before the sprite swap, after only the direction
            // lookup has run.
            if (character == null) return;

            Image img = character.FigureImageTransform.GetComponent<Image>();
            // The original sprite is captured before the swap, so the delayed callback below can
            // restore it after stutterWait. If the figure's sprite is changed elsewhere in the
            // meantime, that change is overwritten on restore.
            Sprite origImg = img.sprite;

            // The character shows the card's "billboard2" sprite only for the stutter window.
            img.sprite = AssetBundleManager.LoadCardAsset<Sprite>(character.Card.Name, "billboard2");

            var obje = PlayTriggerPrefab(msg.From, prefab, null);

            IxmeZa.DOVirtualEx.DelayedCallFix(stutterWait, () =>
            {
                img.sprite = origImg;
            }, false);
        }

        [Handler]
        void OnHandle(MsGalleniaAttackSideOnHitTriggerMessage msg)
        {

            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            CharacterPlayDamaged(msg.Target.Character, msg.Trigger.HitData, prefab["Hit"]);
        }

        [Handler]
        void OnHandle(DailyStageDroneSuicideBombingTriggerMessage msg)
        {
          
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
            Dictionary<string, TriggerPrefab> prefab;

            prefab = msg.Trigger.TriggerPrefab;

            DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["Effect"], null);
            }, false);


            DOVirtualEx.DelayedCallFix(timing["HitTiming"], () =>
            {
                CharacterPlayDamaged(msg.Target.Character, msg.Trigger.HitData, prefab["Hit"]);
                CharacterPlayDamaged(msg.Target.Character, msg.Trigger.HitData, prefab["Damage"]);
            }, false);


        }


        [Handler]
        void OnHandle(LeaderCommonEffectTriggerMessage msg)
        {
            TriggerPresentationData originData = CardDataRepository.GetTriggerPresentationData("CommonLeaderStartEffect");
            Dictionary<string, float> originTiming = originData.TriggerTiming;
            Dictionary<string, TriggerPrefab> originPrefab = originData.TriggerPrefab;
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;
            // This key is optional; when it is absent, the leader effect is scheduled with zero
            // delay.
            float shotStartTime = !timing.ContainsKey("LeaderCommonEffectStartTime") ? 0 : timing["LeaderCommonEffectStartTime"]; 
            IxmeZa.DOVirtualEx.DelayedCallFix(shotStartTime, () =>
            {
                PlayTriggerPrefab(msg.From, prefab["LeaderEffect"], null);
            }, false);

        }

        [Handler]
        void OnHandle(ThorLeaderSkillTriggerMessage msg)
        {
            Dictionary<string, TriggerPrefab> prefab = msg.Trigger.TriggerPrefab;
            Dictionary<string, float> timing = msg.Trigger.TriggerTiming;

            IxmeZa.DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["Effect"], null);
            }, false);

            IxmeZa.DOVirtualEx.DelayedCallFix(timing["ThunderStartTime"], () =>
            {
                PlayTriggerPrefab(msg.From, prefab["Thunder"], null);
            }, false);
        }

    }
}
