/*
 * Registers a presentation handler for each of a set of trigger-skill message types in
 * TriggerSkillPrefabs, each written as an anonymous delegate that receives the typed message.
 * Every handler first fetches a prefab table and, where needed, a float timing table from
 * SharedModule, keyed by the module's current Enums value, and then plays effects on the skill's
 * source and on the message's targets. Handlers only exist after InitSkillPrefabs has run, and
 * they read Enums when a message is handled, not when the handler is registered.
 */
using System.Collections.Generic;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using BroadcastMessage = ClientCore.Message.BroadcastMessage;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    partial class TriggerShotModule : TriggerShotModuleBase
    {
        #region TriggerSkill
        private void InitSkillPrefabs()
        {
            {
                // toInstance and this refer to the same object, so the handlers use them
                // interchangeably; because the delegates capture it, toInstance.Enums is read each
                // time a handler runs.
                var toInstance = this;
                toInstance.TriggerSkillPrefabs.Add<RhinoTriggerMessage>(delegate (RhinoTriggerMessage msg)
                {
                    // The prefab table is a Dictionary keyed by names such as "Hit", so a missing
                    // key throws KeyNotFoundException when the handler runs, not at registration.
                    var prefab = this.SharedModule.GetTriggerPrefab(toInstance.Enums);
                    foreach (var it in toInstance.GetCharacterFromTargetSlots(msg.Targets))
                    {
                        toInstance.CharacterPlayDamaged(it, msg.Trigger.HitData, prefab["Hit"]);
                    }
                });
                toInstance.TriggerSkillPrefabs.Add<CalamitousPortalTriggerMessage>(delegate (CalamitousPortalTriggerMessage msg)
                {
                    var prefabs = this.SharedModule.GetTriggerPrefab(toInstance.Enums);
                    // Unity's Renderer.material returns an instance, and every target image below
                    // is given this same instance, so the _Slide tweens of all targets drive one
                    // shared value.
                    var mat = toInstance.TriggerPivotPrefabs[toInstance.Enums]["Slot"].Prefab.GetComponent<MeshRenderer>().material;
                    Dictionary<string, float> timing = this.SharedModule.GetTriggerTiming(toInstance.Enums);

                    // slot
                    foreach (var it in msg.Targets)
                    {
                        // Both slot effects play on every target slot, including empty ones,
                        // because the null check only comes in the next loop.
                        toInstance.PlayTriggerPrefab(it, prefabs["Slot"]);
                        toInstance.PlayTriggerPrefab(it, prefabs["SlotFront"]);
                    }

                    foreach (var it in msg.Targets)
                    {
                        // Empty slots still got their slot effects above but have no figure to
                        // shrink.
                        if (it.Character == null)
                        {
                            continue;
                        }
                        var image = it.Character.FigureImageTransform.GetComponent<Image>();
                        image.material = mat;
                        image.material.SetFloat("_Slide", 1.1f);
                        // _Slide runs from 1.1 down to -0.1 over ScaleDownDuration, the same
                        // duration as the scale and move tweens below, so all three finish
                        // together.
                        image.material.DOFloat(-0.1f, "_Slide", timing["ScaleDownDuration"]);
                        EffectTool.PlayOnce(prefabs["Particle"].Prefab, it.Character.FigureTransform);
                        it.Character.FigureTransform.DOScale(Vector3.zero, timing["ScaleDownDuration"]);
                        // DOMoveY targets an absolute world Y of -0.35, not an offset from the
                        // figure's current height.
                        it.Character.FigureTransform.DOMoveY(-0.35f, timing["ScaleDownDuration"]);
                    }

                    // Removal messages are dispatched in the same call that starts the tweens;
                    // nothing here waits for the shrink to finish.
                    foreach (var it in toInstance.GetCharacterFromTargetSlots(msg.Targets))
                    {
                        var removeMsg = new RemoveCharacterMessage();
                        removeMsg.CardID = it.Card.CardId;
                        removeMsg.SlotEnum = it.Slot.SlotEnum;
                        // The disappearance has already been animated above, so the removal is
                        // told not to play its own presentation.
                        removeMsg.PlayPresentation = false;
                        removeMsg.Dispatch();
                    }
                });
                toInstance.TriggerSkillPrefabs.Add<BladeEricBrooksTriggerMessage>(delegate (BladeEricBrooksTriggerMessage msg)
                {
                    var prefab = this.SharedModule.GetTriggerPrefab(toInstance.Enums);
                    var timing = this.SharedModule.GetTriggerTiming(toInstance.Enums);
                    EffectFactory.RedBlink(fromCharacter);
                    var startEffect = EffectTool.PlayOnce(prefab["Start"].Prefab, fromCharacter.BillboardTransform);
                    // Without a "Pivot" entry, headPosition stays at Vector3.zero and is never
                    // used, because targetPos below then falls back to the source's center.
                    var headPosition = prefab.ContainsKey("Pivot") ? toInstance.GetPivotPositionAt(fromCharacter.BillboardTransform, prefab["Pivot"]) : Vector3.zero;
                    if (prefab.ContainsKey("Pivot"))
                    {
                        startEffect.transform.position = headPosition;
                    }
                    foreach (var it in msg.Targets)
                    {
                        Transform startTransform = fromCharacter.CharacterCenterTransform;
                        Character toCharacter = it.Character;
                        Transform toTransform = it.Character.CharacterCenterTransform;
                        EffectFactory.RedBlink(toCharacter);
                        Vector3 targetPos = prefab.ContainsKey("Pivot") ? headPosition : startTransform.position;

                        // PieceCount is a float compared against an int counter, so a fractional
                        // value rounds up: 2.5 gives i = 0, 1, 2, which is three pieces.
                        for (int i = 0; i < timing["PieceCount"]; i++)
                        {
                            var piece = ProjectileFactory.CreateProjectile(ProjectileType.EnergyPiece, prefab["Piece"].Prefab);
                            piece.Fire(toTransform.position, targetPos);
                        }
                    }
                });
                toInstance.TriggerSkillPrefabs.Add<LokiTriggerMessage>(delegate (LokiTriggerMessage msg)
                {
                    var prefab = this.SharedModule.GetTriggerPrefab(toInstance.Enums);
                    EffectFactory.GreenBlink(fromCharacter);
                    foreach (var it in msg.Targets)
                    {
                        EffectFactory.GreenBlink(it.Character);
                    }

                    var appear = CardDataRepository.GetCardPresentationData("Default").Common.Appear.GetClone();
                    // GetProperty returns null when the type has no public property named Effect,
                    // and the SetValue call on the next line would then throw.
                    var effectProperty = appear.GetType().GetProperty("Effect");
                    effectProperty.SetValue(appear, string.Empty);
                    foreach (var it in msg.Targets)
                    {
                        var slot = it;
                        var character = it.Character;
                        // Each target plays the default appearance with its Effect emptied.
                        character.PlayAppearance(appear, false);
                        var noise = EffectTool.PlayLoop(prefab["Noise"].Prefab, character.FigureTransform);
                        // The noise effect loops, so it is handed to the character through
                        // AddDespawnObject rather than left to end on its own.
                        character.AddDespawnObject(noise);
                        var slotEffect = EffectTool.PlayOnce(prefab["SlotEffect"].Prefab, slot.transform);
                        slotEffect.transform.localScale = Vector3.one;
                        // SetParent keeps world position by default, so the slot effect stays
                        // where it spawned, at unit scale, but now hangs under Root instead of the
                        // slot.
                        slotEffect.transform.SetParent(toInstance.Root);
                        // The source card's billboard sprite replaces each target's figure image,
                        // so the targets take on the source's look.
                        var sprite = AssetBundleManager.LoadCardAsset<Sprite>(msg.From.Character.Card.Name, "billboard");
                        character.FigureImageTransform.GetComponent<Image>().sprite = sprite;
                        slot.SetRarityState(EvtaRel.Data.CardRarity.Epic);
                    }
                });
                toInstance.TriggerSkillPrefabs.Add<SkurgeExecutionerTriggerMessage>(delegate (SkurgeExecutionerTriggerMessage msg)
                {
                    var prefab = this.SharedModule.GetTriggerPrefab(toInstance.Enums);
                    var timing = this.SharedModule.GetTriggerTiming(toInstance.Enums);
                    this.PlayTriggerPrefab(fromCharater, prefab["Start"]);
                    // DOShakePosition takes vibrato as an int, so the float timing value is
                    // rounded: 10.4 becomes 10.
                    fromCharater.transform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], Mathf.RoundToInt(timing["ShakeVibrato"]));
                    // Each target adds a callback followed by a HitDelay interval, so the hits are
                    // staggered: with a HitDelay of 0.2 and three targets, they land at 0, 0.2 and
                    // 0.4 seconds.
                    var sequence = DOTween.Sequence();
                    foreach (var it in msg.Targets)
                    {
                        var character = it.Character;
                        Transform charcterCenter = character.CharacterCenterTransform;
                        RectTransform billboard = character.BillboardTransform;
                        // Each callback captures its own character and billboard, so it hits the
                        // target of its own iteration when it fires later.
                        sequence.AppendCallbackFix(delegate ()
                        {
                            EffectTool.PlayOnce(prefab["Hit"].Prefab, billboard);
                            toInstance.CharacterPlayDamaged(character, msg.Trigger.HitData, null);
                        });
                        sequence.AppendIntervalFix(timing["HitDelay"]);
                    }
                });
                toInstance.TriggerSkillPrefabs.Add<SifTriggerMessage>(delegate (SifTriggerMessage msg)
                {
                    // this.Enums is the same value as toInstance.Enums in the other handlers.
                    Dictionary<string, ZenviRen.Data.TriggerPrefab> prefab = this.SharedModule.GetTriggerPrefab(this.Enums);
                    Dictionary<string, float> timing = this.SharedModule.GetTriggerTiming(this.Enums);

                    // Self
                    EffectTool.PlayOnce(prefab["Self"].Prefab, fromCharater.BillboardTransform);
                    fromCharater.transform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], Mathf.RoundToInt(timing["ShakeVibrato"]));
                    var sequence = DOTween.Sequence();

                    // target
                    foreach (var it in this.GetCharacterFromTargetSlots(msg.Targets))
                    {
                        var ch = it;
                        // Damage and the slash effect land together at each step, spaced by
                        // HitDelay as in the handler above.
                        sequence.AppendCallbackFix(delegate ()
                        {
                            this.CharacterPlayDamaged(ch, msg.Trigger.HitData, null);
                            EffectFactory.Slash(ch.BillboardTransform);
                        });
                        sequence.AppendIntervalFix(timing["HitDelay"]);
                    }
                });
                toInstance.TriggerSkillPrefabs.Add<TyphoidMaryTriggerMessage>(delegate (TyphoidMaryTriggerMessage msg)
                {
                    var prefab = this.SharedModule.GetTriggerPrefab(toInstance.Enums);
                    var timing = this.SharedModule.GetTriggerTiming(toInstance.Enums);
                    var startEffect = EffectTool.PlayOnce(prefab["Start"].Prefab, fromCharacter.BillboardTransform);
                    // Unlike the handler that checks for "Pivot", this one needs the entry and
                    // throws if the table lacks it.
                    var handPosition = toInstance.GetPivotPositionAt(fromCharacter.BillboardTransform, prefab["Pivot"]);
                    startEffect.transform.position = handPosition;

                    foreach (var it in this.GetCharacterFromTargetSlots(msg.Targets))
                    {
                        var ch = it;
                        var projectile = ProjectileFactory.CreateProjectile(ProjectileType.Firearm, prefab["Projectile"].Prefab);
                        // Duration must be set before Fire so the flight uses the configured time.
                        projectile.Duration = timing["ProjectileDuration"];
                        // Damage is applied in the completion callback, so each target is hit when
                        // its projectile arrives, not when it is fired.
                        projectile.Fire(handPosition, ch.CharacterCenterTransform.position, delegate ()
                        {
                            this.CharacterPlayDamaged(ch, msg.Trigger.HitData, prefab["Hit"]);
                        });
                    }
                });
                toInstance.TriggerSkillPrefabs.Add<PurpleManTriggerMessage>(delegate (PurpleManTriggerMessage msg)
                {
                    var prefab = this.SharedModule.GetTriggerPrefab(toInstance.Enums);
                    var pivotPosition = toInstance.GetPivotPositionAt(character.BillboardTransform, prefab["Pivot"]);
                    var startEffect = EffectTool.PlayOnce(prefab["Start"].Prefab, character.BillboardTransform);
                    startEffect.transform.position = pivotPosition;
                    // The two loops run in turn, so every target gets its "Debuff" effect before
                    // any target gets "CommonDebuff".
                    foreach (var it in msg.Targets)
                    {
                        this.PlayTriggerPrefab(it.Character, prefab["Debuff"]);
                    }
                    foreach (var it in msg.Targets)
                    {
                        this.PlayTriggerPrefab(it.Character, prefab["CommonDebuff"]);
                    }
                });
                toInstance.TriggerSkillPrefabs.Add<SandmanTriggerMessage>(delegate (SandmanTriggerMessage msg)
                {
                    var prefab = this.SharedModule.GetTriggerPrefab(toInstance.Enums);
                    // This handler plays only a start effect on the source and does nothing with
                    // the message's targets.
                    this.PlayTriggerPrefab(fromCharacter, prefab["Start"]);
                });
                toInstance.TriggerSkillPrefabs.Add<AbductionTriggerMessage>(delegate (AbductionTriggerMessage msg)
                {
                    var prefab = this.SharedModule.GetTriggerPrefab(toInstance.Enums);
                    var timing = this.SharedModule.GetTriggerTiming(toInstance.Enums);
                    // Like the handler above, it ignores msg.Targets and animates only character:
                    // a red blink, the start effect and a shake built from the timing table.
                    EffectFactory.RedBlink(character);
                    EffectTool.PlayOnce(prefab["Start"].Prefab, character.BillboardTransform);
                    character.FigureTransform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], Mathf.RoundToInt(timing["ShakeVibrato"]));
                });
            }
        }
        #endregion
    }
}
