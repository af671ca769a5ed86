namespace ZenviRen.DuelScene
{
	using System;
	using Melvezo;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using IxmeZa;
	using ZenviRen.Data;
	using DG.Tweening;
	using ZenviRen.UI;

	internal partial class TriggerShotModule : TriggerShotModuleBase
	{
#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TemporaryCharacter/PlayShotResource, names of another presentation model (temporary characters, shot resources, Melvezo.Audio) that this code does not hold.
		/// <summary>
		/// Handlers take their delays from the trigger's TriggerTiming table, keyed by name; a
		/// missing key throws KeyNotFoundException when the handler runs, before anything is
		/// scheduled.
		/// </summary>
		[Handler]
		private void OnHandle(FandralTriggerMessage msg)
		{
			Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
			TemporaryCharacter prefab = msg.Trigger.TriggerPrefab;
			// The whole effect is one shot resource started EffectStartTime seconds after the
			// message arrives.
			IxmeZa.DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => {
				PlayShotResource(prefab.TriggerResource);
			}, false);
		}
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TemporaryCharacter/PlayShotResourceFadeOut/Character.CharacterSpineAVGComponent, names of another presentation model (temporary characters, shot resources, Melvezo.Audio) that this code does not hold.
		[Handler]
		private void OnHadle(HelaTriggerMessage msg)
		{
			Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
			TemporaryCharacter prefab = msg.Trigger.TriggerPrefab;
			// The fade-out is played twice, at EffectStartTime and again at LeaderHitStartTime;
			// the character fade is scheduled between them at AttackStartTime, so the three
			// entries are independent delays measured from the same moment.
			IxmeZa.DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => {
				PlayShotResourceFadeOut(prefab.TriggerResource);
			}, false);
			IxmeZa.DOVirtualEx.DelayedCallFix(timing["AttackStartTime"], () => {
				msg.From.Character.CharacterSpineAVGComponent.Fade();
			}, false);
			IxmeZa.DOVirtualEx.DelayedCallFix(timing["LeaderHitStartTime"], () => {
				PlayShotResourceFadeOut(prefab.TriggerResource);
			}, false);
		}
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TemporaryCharacter/HitData/PlayShotResource/MonoDOAppender, names of another presentation model (temporary characters, shot resources, Melvezo.Audio) that this code does not hold.
		[Handler]
		private void OnHandle(GhostRiderTriggerMessage msg)
		{
			TemporaryCharacter prefab = msg.Trigger.TriggerPrefab;
			HitData hitData = msg.Trigger.HitData;
			Dictionary<string, float> timing = msg.Trigger.TriggerTiming;

			IxmeZa.DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => {
				PlayShotResource(prefab.TriggerResource);
			}, false);

			// Hit data is handed to the targets at HitStartTime, through MonoDOAppender.Do rather
			// than directly inside the delayed callback.
			IxmeZa.DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () => {
				MonoDOAppender.Do(() => {
					for (int i = 0; i < msg.Targets.Count; i++) {
						// Only the first board object returned for each target receives the hit
						// data, so each target needs at least one board object or the indexer
						// throws.
						GetBoardGetter(msg.From).GetTargetBoardObjects(msg.Targets[i])[0].HitData = hitData;
					}
				});
			}, false);
		}
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls BattlefieldBoard.GetCharacterGetter/Slot.Type/MonoDOAppender/Melvezo.Audio/TemporaryCharacter/HitData, names of another presentation model (temporary characters, shot resources, Melvezo.Audio) that this code does not hold.
		[Handler]
		private void OnHandle(AntManTriggerMessage msg)
		{
			Character fromCharacter = msg.From.Character;

			string name = fromCharacter.Card.Name;
			TemporaryCharacter prefab = msg.Trigger.TriggerPrefab;

			HitData hitData = msg.Trigger.HitData;

			Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
			Dictionary<string, Ease> easing = msg.Trigger.TriggerEasing;

			Transform imageTransform = fromCharacter.FigureImageTransform;
			RectTransform imageRectTransform = imageTransform.GetComponent<RectTransform>();

			// The scale is captured now, before any tween runs, so the final step can restore it
			// even though the sequence scales the image first.
			Vector3 originImageScale = imageTransform.localScale;

			Vector3 strength = hitData.ShakeStrength;
			int vibrato = hitData.ShakeVibrato;

			float duration = hitData.Duration;

			// scaleUp is never assigned in this method, so the kill check after the hold only acts
			// if something else sets it.
			Tween scaleUp = null, scaleDown = null;

			// Prefab effects are rooted under the current character at SizeUpEffectStartTime, a
			// delay separate from the sequence below, so the two timings can overlap or not
			// depending on the table.
			IxmeZa.DOVirtualEx.DelayedCallFix(timing["SizeUpEffectStartTime"], () => {
				msg.BattlefieldBoard.GetCharacterGetter(msg.From.Type).CurrentCharacter.SetObjectToRoot(prefab.gameObject);
				if (false == prefab.InEffect.IsEmpty) {
					MonoDOAppender.PlaySafe(prefab.InEffect);
				}

				if (false == prefab.SustainEffect.IsEmpty) {
					MonoDOAppender.PlaySafe(prefab.SustainEffect);
				}
			}, false);

			{
				Sequence mainSeq = DOTween.Sequence();

				// The sequence is created and never played explicitly, so it relies on DOTween's
				// default auto-play; its steps run in order after EffectStartTime.
				mainSeq.AppendIntervalFix(timing["EffectStartTime"]);
				mainSeq.AppendCallbackFix(() => {
					Melvezo.Audio.PlaySE("TriggerSE.AntMan");
				});
				mainSeq.Append(imageTransform.DOScale(Vector3.one * timing["ScaleSize"], timing["ScaleDuration"])
					.SetEase(easing["ScaleUpEasing"]));
				// The anchored offset of 0.64 upward is joined with the scale-up so both finish
				// together over ScaleDuration; the return step later moves back to zero over
				// ReturnScaleDuration.
				mainSeq.Join(imageRectTransform.DOAnchoredMove(new Vector3(0, 0.64f, 0), timing["ScaleDuration"], false)
					.SetEase(easing["ScaleUpEasing"]));

				mainSeq.AppendIntervalFix(timing["ScaleHoldTime"]);
				mainSeq.AppendCallbackFix(() => {
					if (scaleUp != null && scaleUp.active) {
						scaleUp.Kill();
						scaleUp = null;
					}

					scaleDown = null;
				});

				// The rise and fall use the same UpDistance and are both relative, so with
				// UpDistance 2 the character moves up 2 and down 2 and ends where it started,
				// whatever the two durations are.
				Tweener upTween = fromCharacter.transform.DOMove(Vector3.up * timing["UpDistance"], timing["UpDuration"]);
				upTween.SetRelative();
				upTween.SetEase(easing["UpEasing"]);
				mainSeq.Append(upTween);
				mainSeq.AppendIntervalFix(timing["UpHoldTime"]);

				Tweener downTween = fromCharacter.transform.DOMove(Vector3.down * timing["UpDistance"], timing["DownDuration"]);
				downTween.SetRelative();
				downTween.SetEase(easing["DownEasing"]);
				mainSeq.Append(downTween);
				mainSeq.AppendCallbackFix(() => { });
				mainSeq.AppendIntervalFix(timing["DownHoldTime"]);
				mainSeq.AppendCallbackFix(() => { });

				mainSeq.Append(imageTransform.DOScale(originImageScale, timing["ReturnScaleDuration"])
					.SetEase(easing["ScaleDownEasing"]));
				mainSeq.Join(imageRectTransform.DOAnchoredMove(Vector3.zero, timing["ReturnScaleDuration"], false)
					.SetEase(easing["ScaleDownEasing"]));
				mainSeq.AppendCallbackFix(() => { });
			}
		}
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TemporaryCharacter/ITarget/PlayShotResource/Melvezo.Audio/MonoDOAppender, names of another presentation model (temporary characters, shot resources, Melvezo.Audio) that this code does not hold.
		[Handler]
		private void OnHandle(WaspTriggerMessage msg)
		{
			WaspTriggerMessage message = msg;
			TemporaryCharacter prefab = message.Trigger.TriggerPrefab;
			Dictionary<string, float> timing = message.Trigger.TriggerTiming;
			Dictionary<string, Ease> easing = message.Trigger.TriggerEasing;

			ITarget target = message.Targets[0];
			Character character = message.From.Character;
			// Position and scale are captured before any delayed step, so the restore steps at the
			// end put back the pre-trigger values.
			Vector3 originalPosition = character.FigureTransform.position;
			Vector3 originalScale = character.FigureImageTransform.localScale;
			Vector3 originalFigureScale = character.FigureTransform.localScale;

			IxmeZa.DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => {
				PlayShotResource(prefab.TriggerResource);
				Melvezo.Audio.PlaySE("TriggerSE.Wasp");
			}, false);

			// The delays below are cumulative: each step's time is the previous one plus a
			// duration. For example MoveStartTime 0.5, InDuration 0.3 and InHoldDuration 1 place
			// the enlarge at 0.8 and the return at 1.8.
			float t = timing["MoveStartTime"];
			IxmeZa.DOVirtualEx.DelayedCallFix(t, () => {
				prefab.transform.SetParent(target.TargetTransform, false);
				// The figure jumps onto the target CharacterMoveTime after the prefab is
				// reparented, a delay nested inside the MoveStartTime call, so it is measured from
				// MoveStartTime and not from the message.
				IxmeZa.DOVirtualEx.DelayedCallFix(
					timing["CharacterMoveTime"], () => {
						MonoDOAppender.Do(() => {
							character.FigureTransform.position = target.TargetTransform.position;
							// The figure is shrunk to 0.4 of its original scale at the target and
							// later set to 1.8; both factors multiply the captured scale and do
							// not compound.
							character.FigureTransform.localScale = originalFigureScale * 0.4f;
							// The target gets a zero hit marked invincible while the figure is on
							// it.
							target.HitData = new HitData(0, 0, 0) { Invincible = true };

							MonoDOAppender.Do(() => {
								character.SetObjectToRoot(prefab.gameObject);
							});
						});
					});
			}, false);

			t += timing["InDuration"];
			IxmeZa.DOVirtualEx.DelayedCallFix(t, () => {
				MonoDOAppender.Do(() => {
					character.FigureImageTransform.localScale = originalScale * 1.8f;
				});
			}, false);

			t += timing["InHoldDuration"];
			IxmeZa.DOVirtualEx.DelayedCallFix(t, () => {
				MonoDOAppender.Do(() => {
					character.FigureTransform.position = originalPosition;
				});
				PlayShotResource(prefab.TriggerResourceOut);
			}, false);

			// The last restore waits OutDuration plus ScaleUpDuration after the figure has
			// returned, then resets the scale and both parents together.
			t += timing["OutDuration"] + timing["ScaleUpDuration"];
			IxmeZa.DOVirtualEx.DelayedCallFix(t, () => {
				MonoDOAppender.Do(() => {
					character.FigureImageTransform.localScale = originalScale;
					character.FigureTransform.localScale = originalFigureScale;
					character.ResetCharacterParent();
					ResetResourceParent(prefab);
				});
			}, false);
		}
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TemporaryCharacter/ITarget/ghm/Character.Position/PlayShotResource/Melvezo.Audio/TriggerShotModule.SetPosition/Character.ResetCharacterParent, ..., names of another presentation model (temporary characters, shot resources, Melvezo.Audio) that this code does not hold.
		[Handler]
		private void OnHandle(ShroudTriggerMessage msg)
		{
			TriggerShotModule triggerShotModule = this;
			ShroudTriggerMessage message = msg;
			TemporaryCharacter prefab = message.Trigger.TriggerPrefab;
			Dictionary<string, float> timing = message.Trigger.TriggerTiming;
			Dictionary<string, Ease> easing = message.Trigger.TriggerEasing;

			Character character = message.From.Character;
			Image myImage = character.FigureImageTransform.GetComponent<Image>();
			ITarget target = message.Targets[0];

			Material material = BundleResources.Load<Material>("Materials/Ch_slot_Invert");

			Func<bool, Image, float, Tween> createMaterialControlTween = ghm;

			// The offset subtracts the parent's world position from the character's position, so
			// it places the object at the character only when the parent has identity rotation and
			// scale.
			Action<GameObject> setToRootPosition = (obj) => {
				obj.transform.position = character.Position - obj.transform.parent.position;
			};

			DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => {
				setToRootPosition(prefab.TriggerResource.gameObject);
				PlayShotResource(prefab.TriggerResource);
				createMaterialControlTween(true, myImage, timing["ShotResourceDuration"]);
				Melvezo.Audio.PlaySE("TriggerSE.Shroud");
			}, false);

			DOVirtualEx.DelayedCallFix(timing["FirstDisappearStartTime"], () => {
				// Both colour tweens target the same image over the same duration and are joined,
				// so they run at once on the same property.
				Tween disappearColorTween = myImage.DOColor(new Color(0, 0, 0, 0.5f), timing["FirstDisappearDuration"]);
				Tween disappearColorTween2 = myImage.DOColor(new Color(0, 0, 0, 0.7f), timing["FirstDisappearDuration"]);

				Tween upTween = character.transform.DOMove(UnityEngine.Vector3.up * timing["UpDistance"]
					, timing["UpDuration"]);
				upTween.SetRelative();
				upTween.SetEase(easing["UpEasing"]);
				upTween.OnComplete(() => {
					// The target's sprite is resized only once the rise completes, over the same
					// UpDuration, so that part runs after the rise has finished.
					Tween heightTween = DOTween.To(() => target.TargetTransform.GetComponent<SpriteRenderer>().size, (vec2) => {
						target.TargetTransform.GetComponent<SpriteRenderer>().size = vec2;
					}, new Vector2(0.3f, 2f), timing["UpDuration"]);
					heightTween.SetEase(easing["UpEasing"]);
				});

				Sequence mainSeq = DOTween.Sequence();
				mainSeq.Append(disappearColorTween);
				mainSeq.Join(disappearColorTween2);
				mainSeq.AppendCallback(() => createMaterialControlTween(false, myImage, timing["ShotResourceDuration"]));
				mainSeq.Append(upTween);
				// After the rise the board position is zeroed, the character is reparented and
				// hidden; it stays hidden until AppearBehindStartTime makes it visible again.
				mainSeq.AppendCallback(() => {
					triggerShotModule.SetPosition(message.BattlefieldBoard, message.From, Vector3.zero);
					character.ResetCharacterParent();
					character.FigureTransform.position = Vector3.zero;
					character.SetIsVisible(false);
				});
				mainSeq.AppendInterval(timing["UpHoldTime"]);

				mainSeq.Play();
			}, false);

			DOVirtualEx.DelayedCallFix(timing["AppearBehindStartTime"], () => {
				character.SetIsVisible(true);
				myImage.DOColor(new Color(0.1f, 0.1f, 0.1f, 0.6f), 2.0f);
				Melvezo.Audio.PlaySE("TriggerSE.Shroud");
			}, false);

			DOVirtualEx.DelayedCallFix(timing["UpStartTime"], () => {
				PlayShotResourceFadeOut(prefab.TriggerResourceOut);

				myImage.DOColor(new Color(1f, 1f, 1f, 1f), timing["DisappearAllDuration"]);
				myImage.material = material;
				createMaterialControlTween(true, myImage, timing["ShotOutDuration"]);
			}, false);

			// The final restore runs 0.01 seconds before TotalDuration.
			DOVirtualEx.DelayedCallFix(timing["TotalDuration"] - 0.01f, () => {
				triggerShotModule.SetPosition(message.BattlefieldBoard, message.From, character.FigurePosition);
				character.RevertFigureParent();
				createMaterialControlTween(false, myImage, timing["ShotOutDuration"]);
			}, false);
		}
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TemporaryCharacter/ITarget/ghn/Character.Position/PlayShotResource/Melvezo.Audio/Character.ResetCharacterParent/Character.SetIsVisible, ..., names of another presentation model (temporary characters, shot resources, Melvezo.Audio) that this code does not hold.
		[Handler]
		private void OnHandle(CloakTriggerMessage msg)
		{
			CloakTriggerMessage message = msg;
			TemporaryCharacter prefab = message.Trigger.TriggerPrefab;
			Dictionary<string, float> timing = message.Trigger.TriggerTiming;

			Character character = message.From.Character;
			Image myImage = character.FigureImageTransform.GetComponent<Image>();
			ITarget target = message.Targets[0];

			Material material = BundleResources.Load<Material>("Materials/Ch_slot_Invert");

			Func<bool, Image, float, Tween> createMaterialControlTween = ghn;
			Vector3 originalTargetPosition = target.TargetTransform.position;

			Action<GameObject> setToRootPosition = (obj) => {
				obj.transform.position = character.Position - obj.transform.parent.position;
			};

			DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => {
				setToRootPosition(prefab.TriggerResource.gameObject);
				PlayShotResource(prefab.TriggerResource);
				createMaterialControlTween(true, myImage, timing["ShotResourceDuration"]);
				Melvezo.Audio.PlaySE("TriggerSE.Cloak");
			}, false);

			DOVirtualEx.DelayedCallFix(timing["FirstDisappearStartTime"], () => {
				Tween disappearColorTween = myImage.DOColor(new Color(0, 0, 0, 0), timing["FirstDisappearDuration"]);

				Sequence mainSeq = DOTween.Sequence();
				mainSeq.Append(disappearColorTween);
				mainSeq.AppendCallback(() => createMaterialControlTween(false, myImage, timing["ShotResourceDuration"]));
				mainSeq.AppendCallback(() => {
					character.ResetCharacterParent();
					// The target is moved to x 0 and z -3, keeping its height, and the figure is
					// placed on it.
					target.TargetTransform.position = new Vector3(0, target.TargetTransform.position.y, -3f);
					character.FigureTransform.position = target.TargetTransform.position;

					character.SetIsVisible(false);
				});
				mainSeq.Play();
			}, false);

			DOVirtualEx.DelayedCallFix(timing["AppearBehindStartTime"], () => {
				character.SetIsVisible(true);
				Tween appearColorTween = myImage.DOColor(new Color(0.3f, 0.3f, 0.3f, 0.7f), 1.5f);
				Tween appearColorTween2 = character.CharacterAbilityBoard.DOAlpha(0, 1.5f);
			}, false);

			DOVirtualEx.DelayedCallFix(timing["EnemyEffectStartTime"], () => {
				target.TargetTransform.GetComponent<SpriteRenderer>().color = new Color(0.4f, 0.4f, 0.4f, 1f);
				target.OverlayransparentImage = new Color(0, 0, 0, 0.7f);
			}, false);

			DOVirtualEx.DelayedCallFix(timing["DisappearAllStartTime"], () => {
				PlayShotResourceFadeOut(prefab.TriggerResourceOut);

				Tween appearColorTween = myImage.DOColor(new Color(1, 1, 1, 1), timing["DisappearAllDuration"]);
				myImage.material = material;
				createMaterialControlTween(true, myImage, timing["ShotOutDuration"]);
			}, false);

			// At TotalDuration the figure, the target's sprite colour and its overlay are all
			// returned to their starting values, so TotalDuration should come after every other
			// timing in the table.
			DOVirtualEx.DelayedCallFix(timing["TotalDuration"], () => {
				character.FigureTransform.position = character.Position;
				target.TargetTransform.position = originalTargetPosition;
				character.RevertFigureParent();
				target.TargetTransform.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
				target.OverlayransparentImage = new Color(0, 0, 0, 0f);
				createMaterialControlTween(false, myImage, timing["ShotOutDuration"]);
			}, false);
		}
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TemporaryCharacter/BillboardObject/PlayShotResource/FigureType, names of another presentation model (temporary characters, shot resources, Melvezo.Audio) that this code does not hold.
		[Handler]
		private void OnHandle(HeimdallTriggerMessage msg)
		{
			HeimdallTriggerMessage message = msg;
			TemporaryCharacter prefab = message.Trigger.TriggerPrefab;
			Dictionary<string, float> timing = message.Trigger.TriggerTiming;

			BillboardObject hud = message.BattlefieldBoard;
			Transform fromBillboard = message.From.Character.BillboardTransform;
			// The resource position is worked out once, when the message arrives, from the
			// billboard and the prefab's Pivot entry.
			Vector3 resourcePos = GetPivotPositionAt(fromBillboard, prefab["Pivot"]);

			IxmeZa.DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => {
				PlayShotResource(prefab.TriggerResource);
			}, false);

			IxmeZa.DOVirtualEx.DelayedCallFix(timing["GatherStartTime"], () => {
				hud.ResourceBoard.GatherResource(hud.ResourceBoard.Delta, 300, false);
			}, false);

			IxmeZa.DOVirtualEx.DelayedCallFix(timing["GetResourceStartTime"], () => {
				hud.OnResourceDelta(prefab["Resource"], resourcePos, "UI_Attacker_Resource_decrease", FigureType.Player);
			}, false);
		}
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls BillboardObject/FigureType/PerformanceData, names of another presentation model (temporary characters, shot resources, Melvezo.Audio) that this code does not hold.
		[Handler]
		private void OnHandle(TacticalRetrievalTriggerMessage msg)
		{
			BillboardObject hud = msg.BattlefieldBoard;
			// The cast requires From to be a Component; any other type throws
			// InvalidCastException.
			Vector3 resourcePos = ((Component)msg.From).transform.position;
			ProjectileBaseData pData = DefaultProjectileData.GetData(ProjectileType.OnScreen, false);

			Sequence mainSeq = DOTween.Sequence();
			mainSeq.AppendCallbackFix(() => {
				hud.ResourceBoard.GatherResource(hud.ResourceBoard.Delta, 300, false);
			});
			// The resource delta is shown after the on-screen projectile's duration, so the number
			// appears once the gather has had time to travel.
			mainSeq.AppendIntervalFix(pData.Duration);
			mainSeq.AppendCallbackFix(() => {
				hud.OnResourceDelta(PerformanceData.TriggerResourceCount, resourcePos, "UI_Attacker_Resource_decrease", FigureType.Player);
			});
		}
#endif

		[Handler]
		private void OnHandle(ElecktraPreTriggerMessage msg)
		{
			Dictionary<string, float> timing = msg.Trigger.TriggerTiming;

			Character character = msg.From.Character;

			Transform figTransform = character.FigureTransform;
			Transform figImage = figTransform.FindChildByName("Image");
			// A copy of the figure image is made under the figure and stripped of its children,
			// leaving a single overlay image that can be tinted on its own.
			Transform clone = GameObject.Instantiate(figImage, figTransform);

			int childCount = clone.childCount;
			// Children are destroyed from the last index down, so removing one does not shift the
			// ones still to visit.
			for (int i = childCount - 1; i >= 0; --i) {
				Transform child = clone.GetChild(i);
				GameObject.Destroy(child.gameObject);
			}

			UnityEngine.Color div = new Color(0, 0, 0, timing["TargetAlpha"]);

			// This name is the key the post-trigger handler looks up, so both handlers must use
			// the same string.
			clone.name = "Image_BlackOveray";
			Image blackOveray = clone.GetComponent<Image>();

			// The material is cleared so the overlay tints with the default UI material.
			blackOveray.material = null;

			blackOveray.DOColor(div, timing["BlackDuration"]);
		}

		[Handler]
		private void OnHandle(ElecktraPostTriggerMessage msg)
		{
			Dictionary<string, float> timing = msg.Trigger.TriggerTiming;
			Character character = msg.From.Character;

			Transform figTransform = character.FigureTransform;

			// This expects the overlay made by the pre-trigger handler; if it is missing, the
			// following GetComponent call fails.
			Transform blackOveray = figTransform.FindChildByName("Image_BlackOveray");
			Image myImage = blackOveray.GetComponent<Image>();

			UnityEngine.Color clear = new Color(1, 1, 1, 1);

			Tweener tweener = myImage.DOColor(clear, timing["BlackDuration"]);
			// The overlay is destroyed only after it has faded, so a second pre-trigger before
			// that point adds another overlay with the same name.
			tweener.OnComplete(() => {
				GameObject.Destroy(blackOveray.gameObject);
			});
		}

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TemporaryCharacter/ITarget/PlayShotResource/PlayShotResourceFadeOut/Melvezo.Audio, names of another presentation model (temporary characters, shot resources, Melvezo.Audio) that this code does not hold.
		[Handler]
		private void OnHandle(FalconTriggerMessage msg)
		{
			FalconTriggerMessage message = msg;
			TemporaryCharacter prefab = message.Trigger.TriggerPrefab;
			Dictionary<string, float> timing = message.Trigger.TriggerTiming;
			Dictionary<string, Ease> easing = message.Trigger.TriggerEasing;

			ITarget target = message.Targets[0];
			Character character = message.From.Character;

			Vector3 upPos = Vector3.up * timing["UpDistance"];

			{
				Sequence mainSeq = DOTween.Sequence();
				mainSeq.AppendIntervalFix(timing["UpStartTime"]);
				mainSeq.AppendCallbackFix(() => {
					PlayShotResource(prefab.TriggerResource);
				});

				Tweener upTween = character.transform.DOMove(upPos, timing["UpDuration"]);
				upTween.SetEase(easing["UpEasing"]);
				upTween.SetRelative();
				mainSeq.Append(upTween);
				mainSeq.AppendIntervalFix(timing["UpHoldDuration"]);

				// The landing point is taken when the sequence is built, 0.1 below the target, and
				// is not relative, unlike the rise.
				Vector3 targetPos = ((Component)target).transform.position + new Vector3(0, -0.1f, 0);
				mainSeq.AppendCallbackFix(() => {
					PlayShotResourceFadeOut(prefab.TriggerResourceOut);
				});
				Tweener downTween = character.transform.DOMove(targetPos, timing["DownDuration"]);
				downTween.SetEase(easing["DownEasing"]);

				// The sound callback is placed before the fall, so it plays as the drop begins.
				mainSeq.AppendCallbackFix(() => {
					Melvezo.Audio.PlaySE("TriggerSE.Falcon");
				});
				mainSeq.Append(downTween);
				mainSeq.AppendIntervalFix(timing["DownHoldDuration"]);
				mainSeq.AppendCallbackFix(() => {
					PlayShotResource(prefab.TriggerResourceHold);
				});
			}
		}
#endif

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: calls TemporaryCharacter/PlayShotResourceFadeOut/Melvezo.Audio/MonoDOAppender/PlayShotResource, names of another presentation model (temporary characters, shot resources, Melvezo.Audio) that this code does not hold.
		[Handler]
		private void OnHandle(MoonDragonTriggerMessage msg)
		{
			MoonDragonTriggerMessage message = msg;

			TemporaryCharacter prefab = message.Trigger.TriggerPrefab;
			Dictionary<string, float> timing = message.Trigger.TriggerTiming;
			Dictionary<string, Ease> easing = message.Trigger.TriggerEasing;

			Character fromCharacter = message.From.Character;
			// startTimeline is never used.
			Timeline startTimeline = null;

			DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => {
				PlayShotResourceFadeOut(prefab.TriggerResource);
				Melvezo.Audio.PlaySE("TriggerSE.MoonDragon");
			}, false);

			DOVirtualEx.DelayedCallFix(timing["BeamStartTime"], () => {
				if (!prefab.InEffect.IsEmpty) {
					MonoDOAppender.PlaySafe(prefab.InEffect);
				}

				if (!prefab.InEffectSoundSource.IsEmpty) {
					PlayShotResource(prefab.InEffectSoundSource);
				}
			}, false);
		}
#endif
	}
}
