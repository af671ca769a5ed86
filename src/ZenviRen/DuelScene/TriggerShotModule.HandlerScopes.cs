/*
 * Holds small per-trigger scope objects whose methods run as callbacks in the duel scene's trigger
 * animations. Each scope keeps the trigger message, a prefab table keyed by name, often a timing
 * table, and the owning module. Its methods spawn effect prefabs on slots or card holders, recolor
 * or fade UI, or start timelines. Prefab and timing lookups use fixed string keys, so a missing
 * key throws KeyNotFoundException only when that callback runs. Many methods load a card's
 * "billboard" sprite and apply it to the spawned effect's MainTextureTargetContainer, and skip
 * this when the container is absent.
 */
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
	internal partial class TriggerShotModule : TriggerShotModuleBase
	{
		private sealed partial class VisionMoveScope
		{
			/// <summary>
			/// Plays TargetScan on both the inter slot and the target slot. The inter scan shows
			/// the inter slot's own character art, while the target scan shows the from character's
			/// art rather than the target's.
			/// </summary>
			internal void PlayTargetScans()
			{
				GameObject interScan = this.grp.PlayTriggerPrefab(this.msg.InterSlot, this.prefab["TargetScan"], (Action)null);
				MainTextureTargetContainer interContainer = interScan.GetComponent<MainTextureTargetContainer>();
				if (interContainer != null)
				{
					interContainer.Apply(AssetBundleManager.LoadCardAsset<Sprite>(this.msg.InterSlot.Character.Card.Name, "billboard"));
				}
				GameObject targetScan = this.grp.PlayTriggerPrefab(this.msg.TargetSlot, this.prefab["TargetScan"], (Action)null);
				MainTextureTargetContainer targetContainer = targetScan.GetComponent<MainTextureTargetContainer>();
				if (targetContainer != null)
				{
					targetContainer.Apply(AssetBundleManager.LoadCardAsset<Sprite>(this.fromCharacter.Card.Name, "billboard"));
				}
			}

			internal void FadeOutFromImage()
			{
				// Fades fromImage's alpha to 0 at a linear rate over ToZeroDuration.
				this.fromImage.DOFade(0f, this.timing["ToZeroDuration"]).SetEase(Ease.Linear);
			}

			internal void FadeInFromImage()
			{
				// The material is restored only in the completion callback, so if this tween is
				// killed early the image keeps whatever material it has at that point.
				this.fromImage.DOFade(1f, this.timing["ToOneDuration"]).SetEase(Ease.Linear).OnComplete(new TweenCallback(this.RestoreFromImageMaterial));
			}

			internal void RestoreFromImageMaterial()
			{
				// Puts back the material held in mat; FadeInFromImage calls this when its fade
				// ends.
				this.fromImage.material = this.mat;
			}
		}

		private sealed partial class SlotDirectorScope
		{
			internal void PlaySlotDirector()
			{
				// Without a PlayableDirectorHelper on the effect, nothing plays. The timeline
				// object is deactivated through the helper before Play is called.
				PlayableDirectorHelper directorHelper = this.eff.GetComponent<PlayableDirectorHelper>();
				if (directorHelper != null)
				{
					directorHelper.SetActiveTimelineObject(false);
					directorHelper.Play();
				}
			}
		}

		private sealed class DormammuSilenceTargetsScope
		{
			internal DormammuSilenceTargetsTriggerMessage msg;
			internal Dictionary<string, TriggerPrefab> prefab;
			internal Dictionary<string, float> timing;
			internal TriggerShotModule owner;

			internal void PlayStart()
			{
				this.owner.PlayTriggerPrefab(this.msg.From, this.prefab["Start"], (Action)null);
			}

			internal void PlaySlots()
			{
				foreach (Slot slot in this.msg.Targets)
				{
					this.owner.PlayTriggerPrefab(slot, this.prefab["Slot"], (Action)null);
				}
			}

			internal void PlaySlotBacks()
			{
				Sequence sequence = DOTween.Sequence();
				// The sequence first waits for the gap between the portal appear and disappear
				// start times. For example, an appear time of 0.2 and a disappear time of 1.0 give
				// a 0.8 s wait. No intervals separate the callbacks added afterwards, so every
				// target's director starts at the same moment.
				DOTweenEx.AppendIntervalFix(sequence, this.timing["PortalDisappearStartTime"] - this.timing["PortalAppearStartTime"]);
				foreach (Slot slot in this.msg.Targets)
				{
					// A new scope is made for each target so that each callback keeps its own
					// effect instance.
					SlotBackScope slotBack = new SlotBackScope();
					slotBack.parent = this;
					// The SlotBack effect is spawned right away, but its timeline starts later
					// through the sequence callback.
					slotBack.eff = this.owner.PlayTriggerPrefab(slot, this.prefab["SlotBack"], (Action)null);
					// Moving the effect to first sibling makes it render behind the slot's other
					// UI children.
					slotBack.eff.transform.SetAsFirstSibling();
					DOTweenEx.AppendCallbackFix(sequence, new TweenCallback(slotBack.PlaySlotBackDirector));
				}
			}

			internal sealed partial class SlotBackScope
			{
				internal DormammuSilenceTargetsScope parent;
				internal GameObject eff;

				internal void PlaySlotBackDirector()
				{
					PlayableDirectorHelper directorHelper = this.eff.GetComponent<PlayableDirectorHelper>();
					if (directorHelper != null)
					{
						directorHelper.SetActiveTimelineObject(false);
						directorHelper.Play();
					}
				}
			}
		}

		private sealed class FlamesOfTheFaltineScope
		{
			internal FlamesOfTheFaltineTriggerMessage_Remake msg;
			internal Dictionary<string, TriggerPrefab> prefab;
			internal TriggerShotModule owner;

			internal void PlaySlots()
			{
				foreach (Slot slot in this.msg.Targets)
				{
					// Spawns the "Slot" effect on every target slot.
					this.owner.PlayTriggerPrefab(slot, this.prefab["Slot"], (Action)null);
				}
			}

			internal void PlayDamaged()
			{
				foreach (Slot slot in this.msg.Targets)
				{
					// Every target takes the same hit data from the trigger, and no hit prefab is
					// passed.
					this.owner.CharacterPlayDamaged(slot.Character, this.msg.Trigger.HitData, null);
				}
			}
		}

		private sealed class ShadowStrikeScope
		{
			internal Dictionary<string, TriggerPrefab> prefab;
			internal ShadowStrikeTriggerMessage msg;
			internal Dictionary<string, float> timing;
			internal TriggerShotModule owner;

			internal void PlayStart()
			{
				// Spawns the start effect under the card holder itself.
				EffectTool.PlayOnce(this.prefab["Start"].Prefab, this.msg.CardHolder.transform, true, (Action<GameObject>)null, (Action)null, false);
			}

			internal void DarkenCard()
			{
				// The mask scope is created before the color parse, so the mask still fades in
				// even if parsing fails.
				MaskFadeScope maskFade = new MaskFadeScope();
				maskFade.parent = this;
				Color color;
				// When parsing succeeds, every active Image and Text under the card holder tweens
				// to this dark opaque color over ColorFadeDuration. Inactive children are skipped
				// by the default GetComponentsInChildren overload.
				if (ColorUtility.TryParseHtmlString("#262121FF", out color))
				{
					Image[] componentsInChildren = this.msg.CardHolder.GetComponentsInChildren<Image>();
					for (int i = 0; i < componentsInChildren.Length; i++)
					{
						Image image = componentsInChildren[i];
						image.DOColor(color, this.timing["ColorFadeDuration"]);
					}
					Text[] componentsInChildren2 = this.msg.CardHolder.GetComponentsInChildren<Text>();
					for (int j = 0; j < componentsInChildren2.Length; j++)
					{
						Text text = componentsInChildren2[j];
						text.DOColor(color, this.timing["ColorFadeDuration"]);
					}
				}
				// The mask is parented to the LightEffectGroup child of the card holder.
				Transform layer = this.msg.CardHolder.transform.FindChildByName("LightEffectGroup");
				GameObject gameObject = EffectTool.PlayOnce(this.prefab["BGMask"].Prefab, layer, true, (Action<GameObject>)null, (Action)null, false);
				maskFade.img = gameObject.GetComponent<Image>();
				// A 0.001 s fade to 0 hides the mask at once. Its completion callback then fades
				// the mask back in.
				maskFade.img.DOFade(0f, 0.001f).OnComplete(new TweenCallback(maskFade.FadeMaskIn));
			}

			internal void PlayAttack()
			{
				EffectTool.PlayOnce(this.prefab["Attack"].Prefab, this.msg.CardHolder.transform, true, (Action<GameObject>)null, (Action)null, false);
			}

			internal void ShakeCard()
			{
				// If the card holder has no RectTransform, the method returns and the sequence
				// stays empty.
				Sequence sequence = DOTween.Sequence();
				RectTransform cardRect = this.msg.CardHolder.GetComponent<RectTransform>();
				if (cardRect == null)
				{
					return;
				}
				// ShakeTimes is truncated by the int cast, so 3.7 gives three shakes. Each shake
				// is followed by an interval. For example, 2 shakes of 0.1 s with 0.05 s intervals
				// take 0.3 s in total.
				for (int k = 0; k < (int)this.timing["ShakeTimes"]; k++)
				{
					// Uses randomness 90, no snapping, and fade-out enabled, so each shake settles
					// back toward the start position.
					sequence.Append(cardRect.DOShakeAnchorPos(this.timing["ShakeDuration"], this.timing["ShakeStrength"], (int)this.timing["ShakeVibrato"], 90f, false, true));
					DOTweenEx.AppendIntervalFix(sequence, this.timing["ShakeInterval"]);
				}
			}

			internal void PlayDestroy()
			{
				// The destroy timeline is placed on the owner's front layer canvas, not on the
				// card. It is moved 91 units up and scaled three times.
				PlayableDirectorHelper director = DirectorTool.PlayOnce(this.prefab["Destroy"].Prefab, this.owner.FrontLayerCanvas.transform, (Action<GameObject>)null, (Action)null, true);
				RectTransform directorRect = director.GetOrAddComponent<RectTransform>();
				directorRect.anchoredPosition = new Vector2(0f, 91f);
				directorRect.localScale = Vector3.one * 3f;
			}

			internal sealed class MaskFadeScope
			{
				internal Image img;
				internal ShadowStrikeScope parent;

				internal void FadeMaskIn()
				{
					// Fades to alpha 0.8392157 (214/255), so the mask stays slightly translucent.
					this.img.DOFade(0.8392157f, this.parent.timing["ColorFadeDuration"]);
				}
			}
		}

		private sealed class ManApeScope
		{
			internal ManApeTriggerMessage msg;
			internal CharacterHitData hitData;
			internal Dictionary<string, TriggerPrefab> prefab;
			internal TriggerShotModule owner;

			internal void PlayHit()
			{
				// Passes the Hit prefab, so the hit effect plays together with the damage reaction
				// on the target's character.
				this.owner.CharacterPlayDamaged(this.msg.Target.Character, this.hitData, this.prefab["Hit"]);
			}
		}

		private sealed partial class SwapNoiseScope
		{
			internal Dictionary<string, TriggerPrefab> prefab;
			internal TriggerShotModule owner;

			internal void PlayStart()
			{
				// Spawns the "Start" effect on every slot in effectTargets.
				foreach (Slot slot in this.effectTargets)
				{
					this.owner.PlayTriggerPrefab(slot, this.prefab["Start"], (Action)null);
				}
			}

			internal void PlaySwapNoise()
			{
				foreach (Slot slot in this.effectTargets)
				{
					GameObject gameObject = this.owner.PlayTriggerPrefab(slot, this.prefab["SwapNoise"], (Action)null);
					MainTextureTargetContainer container = gameObject.GetComponent<MainTextureTargetContainer>();
					if (container != null)
					{
						// Each swap-noise effect shows the art of the character currently in that
						// slot.
						container.Apply(AssetBundleManager.LoadCardAsset<Sprite>(slot.Character.Card.Name, "billboard"));
					}
				}
			}
		}

		private sealed class UltronSummonBotScope
		{
			internal UltronSummonBotOnHitTriggerMessage msg;
			internal Dictionary<string, TriggerPrefab> prefab;
			internal TriggerShotModule owner;

			internal void PlayCopyOnFrom()
			{
				// The Copy effect on the From slot shows the From character's own art.
				GameObject gameObject = this.owner.PlayTriggerPrefab(this.msg.From, this.prefab["Copy"], (Action)null);
				MainTextureTargetContainer container = gameObject.GetComponent<MainTextureTargetContainer>();
				if (container != null)
				{
					container.Apply(AssetBundleManager.LoadCardAsset<Sprite>(this.msg.From.Character.Card.Name, "billboard"));
				}
			}

			internal void PlayCopyOnTargets()
			{
				foreach (Slot slot in this.msg.Targets)
				{
					// Each target gets its own Copy effect showing that slot's character. Targets
					// without a container are skipped.
					GameObject gameObject = this.owner.PlayTriggerPrefab(slot, this.prefab["Copy"], (Action)null);
					MainTextureTargetContainer container = gameObject.GetComponent<MainTextureTargetContainer>();
					if (container == null)
					{
						continue;
					}
					container.Apply(AssetBundleManager.LoadCardAsset<Sprite>(slot.Character.Card.Name, "billboard"));
				}
			}

			internal void DispatchBuff()
			{
				// Dispatches a follow-up buff message that reuses this trigger's targets and
				// trigger object.
				new BuffTriggerMessage
				{
					Targets = this.msg.Targets,
					Trigger = this.msg.Trigger
				}.Dispatch(null);
			}
		}

		private sealed partial class OdinBattleLineTauntScope
		{
			internal OdinBattleLineTauntTriggerMessage msg;
			internal Dictionary<string, TriggerPrefab> prefab;
			internal string cardName;
			internal Dictionary<string, float> timing;
			internal Dictionary<string, Ease> easing;
			internal TriggerShotModule owner;

			internal void PlayStart()
			{
				this.owner.PlayTriggerPrefab(this.msg.From, this.prefab["Start"], (Action)null);
			}

			internal void PlayNoiseCharacter()
			{
				// The art comes from cardName rather than from the slot's current character. The
				// Dust effect is then spawned on the same From slot.
				GameObject gameObject = this.owner.PlayTriggerPrefab(this.msg.From, this.prefab["NoiseCharacter"], (Action)null);
				MainTextureTargetContainer container = gameObject.GetComponent<MainTextureTargetContainer>();
				if (container != null)
				{
					container.Apply(AssetBundleManager.LoadCardAsset<Sprite>(this.cardName, "billboard"));
				}
				this.owner.PlayTriggerPrefab(this.msg.From, this.prefab["Dust"], (Action)null);
			}

			internal void HideCharacter()
			{
				// Hides the character's figure and gauge.
				this.character.FigureImageTransform.SetActive(false);
				this.character.GaugeTransform.SetActive(false);
			}
		}
	}
}
