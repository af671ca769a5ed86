/*
 * Plays the visuals for several duel triggers. Each handler reads the prefab, timing and easing
 * dictionaries from the current trigger data and spawns prefabs on each target slot through
 * PlayTriggerPrefab. Later steps are timed with tweens or DelayedCallFix. Some handlers also
 * dispatch messages (TriggerStartEffect, LostPowerSource_Recovery,
 * LostPowerSource_ChangeSlotUseCount) so that other listeners can react. Keys such as "Slot" or
 * "DisappearDuration" are looked up directly with no fallback, so the data must define them.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ZenviRen.DuelScene;
using ZenviRen.Data;
using ZenviRen.Presentation;
using DG.Tweening;
using Melvezo;
using EvtaRel.Duel;
using ZenviRen;
using ZenviRen.CommonTools;
using UnityEngine.UI;
using IxmeZa;
using EvtaRel.Data;

namespace ZenviRen.DuelScene
{
	partial class TriggerShotModule : TriggerShotModuleBase
	{
		/// <summary>
		/// Puts a MagicCircle on every target first. PlayReverse then plays a Reverse effect and a
		/// dissolve on each target that still has a character; targets without one get only the
		/// circle.
		/// </summary>
		void RewindTime(RewindTimeTriggerMessage msg)
		{
			var prefab = PlayData.Instance.Current.DuelSystem.UseTriggerData.TriggerPrefabDic;
			var material = Material;
			var timing = PlayData.Instance.Current.DuelSystem.UseTriggerData.TriggerTimingDic;
			foreach (var i in msg.Targets)
			{
				PlayTriggerPrefab(i, prefab["MagicCircle"]);
			}

			PlayReverse();
			void PlayReverse()
			{
				foreach (var target in msg.Targets)
				{
					var figure = target.Character;
					if (figure == null)
					{
						continue;
					}

					// 반전 이펙트
					EffectTool.PlayOnce(prefab["Reverse"].Prefab, figure.transform.position);

					var image = target.Character.FigureImageTransform.GetComponent<Image>();
					// Each image gets its own copy of the base Material, so driving _Slide on one
					// figure does not change the others that share it.
					image.material = new Material(material);
					float FadeStart = 1.1f;
					float FadeEnd = -0.1f;
					float duration = timing["DisappearDuration"];
					// The _Slide shader float runs from 1.1 down to -0.1 over DisappearDuration
					// seconds.
					DOTweenEx.ToFloat(FadeStart, FadeEnd, duration,
						t => image.material.SetFloat("_Slide", t));
				}

			}
		}

		/// <summary>
		/// Makes four passes over the targets in this order: Slot effect, then shrinking the
		/// figures, then Particle, and last LensEffect. Resource shots are fired between the
		/// Particle and LensEffect passes.
		/// </summary>
		void BackInCryostasis(BackInCryostasisTriggerMessage msg)
		{
			var prefab = PlayData.Instance.Current.DuelSystem.UseTriggerData.TriggerPrefabDic;
			var timing = PlayData.Instance.Current.DuelSystem.UseTriggerData.TriggerTimingDic;
			var easing = PlayData.Instance.Current.DuelSystem.UseTriggerData.TriggerEasingDic;
			foreach (var target in msg.Targets)
			{
				PlayTriggerPrefab(target, prefab["Slot"]);
			}
				
			foreach (var target in msg.Targets)
			{
				var figure = target.Character;
				if (figure == null)
				{
					continue;
				}
				
				var scaleTween = figure.FigureImageTransform.DOScale(Vector3.zero, timing["ScaleDownDuration"]);
				scaleTween.SetEase(easing["DownScaleEasing"]);
					
				// DOMoveY moves to world Y -0.2, not by -0.2, over the same ScaleDownDuration as
				// the scale tween, so both finish together.
				var moveTweene = figure.FigureImageTransform.DOMoveY(-0.2f, timing["ScaleDownDuration"]);
				moveTweene.SetEase(easing["DownMoveEasing"]);
			}


			foreach (var target in msg.Targets)
			{
				var obj = PlayTriggerPrefab(target, prefab["Particle"]);
				// SetParent keeps the world scale by adjusting localScale, so resetting it to one
				// afterwards makes the particle take the canvas scale.
				obj.transform.SetParent(FrontLayerCanvas.transform);
				obj.transform.localScale = Vector3.one;
			}

			foreach (var setResoucrce in msg.SetResources)
			{
				// Every resource shot starts from the first target's position, so a message with
				// resources needs at least one target.
				FireResourceToBoard(setResoucrce, setResoucrce.PlayerNo, msg.Targets[0].transform.position);
			}

			// 캐릭터 슬롯위에 렌즈효과 추가
			foreach (var target in msg.Targets)
			{
				PlayTriggerPrefab(target, prefab["LensEffect"]);
			}
		}
		

		/// <summary>
		/// Spawns a Slot effect per target and keeps the PlayableDirectorHelper of each one that
		/// has it. After SlotEffectEndTime minus SlotEffectStartTime, for example 1.5 - 0.5 = 1.0
		/// s, each helper is played and its timeline object is hidden. Smoke is spawned at once,
		/// not delayed.
		/// </summary>
		void MentalSubjugationChangeAttackHp(MentalSubjugationChangeAttackHpTriggerMsg msg)
		{
			var prefab = PlayData.Instance.Current.DuelSystem.UseTriggerData.TriggerPrefabDic;
			var timing = PlayData.Instance.Current.DuelSystem.UseTriggerData.TriggerTimingDic;
			List<PlayableDirectorHelper> helpers = new List<PlayableDirectorHelper>();
			foreach (var item in msg.Targets)
			{
				var obj = PlayTriggerPrefab(item, prefab["Slot"]);
				helpers.AddIfNotNull(obj.GetComponent<PlayableDirectorHelper>());
			}
			
			IxmeZa.DOVirtualEx.DelayedCallFix(timing["SlotEffectEndTime"] - timing["SlotEffectStartTime"], () =>
			{
				foreach (var helper in helpers)
				{
					helper.Play();
					helper.SetActiveTimelineObject(false);
				}
			});

			foreach (var item in msg.Targets)
			{
				PlayTriggerPrefab(item, prefab["Smoke"]);
			}
		}
		
		/// <summary>
		/// Shows the Virus effect on every target, then applies msg.Trigger.HitData to each
		/// target's character.
		/// </summary>
		void MentalSubjugationDamage(MentalSubjugationDamageTriggerMsg msg)
		{
			var prefab = PlayData.Instance.Current.DuelSystem.UseTriggerData.TriggerPrefabDic;
			// 각각 TargetSlot 를 Script Key의 위치에 고정 이펙트 출력
			foreach (var target in msg.Targets)
			{
				PlayTriggerPrefab(target, prefab["Virus"]);
			}

			foreach (var target in msg.Targets)
			{
				// 각각 TargetSlot 에 Target 캐릭터에게 Trigger Data 속 DamageData의 Damage 만큼 데미지 입히기
				CharacterPlayDamaged(target.Character, msg.Trigger.HitData);
			}
		}
		
		/// <summary>
		/// Dissolves the source character with the same _Slide tween as RewindTime. It spawns the
		/// Particle effect under Root, and after AfterRecruitThunderDelay it plays Thunder on the
		/// same slot.
		/// </summary>
		void OnThunderGodsDescentTriggerMessage(ThunderGodsDescentTriggerMessage msg)
		{
			var prefab = PlayData.Instance.Current.DuelSystem.UseTriggerData.TriggerPrefabDic;
			var material = Material;
			var timing = PlayData.Instance.Current.DuelSystem.UseTriggerData.TriggerTimingDic;
			var image = msg.From.Character.FigureImageTransform.GetComponent<Image>();
			image.material = new Material(material);
			float FadeStart = 1.1f;
			float FadeEnd = -0.1f;
			float duration = timing["DisappearDuration"];
			DOTweenEx.ToFloat(FadeStart, FadeEnd, duration,
				t => image.material.SetFloat("_Slide", t));
			var effect = PlayTriggerPrefab(msg.From, prefab["Particle"]);
			effect.transform.localScale = Vector3.one;
			effect.transform.SetParent(Root);
			DOVirtualEx.DelayedCallFix(timing["AfterRecruitThunderDelay"] ,() =>
			{
				PlayTriggerPrefab(msg.From, prefab["Thunder"]);
			});
		}

		/// <summary>
		/// Waits for the next RecruitCharacterMessage and only then runs the callback.
		/// </summary>
		IEnumerator WaitForRecruit(Action onRecruit)
		{
			yield return WaitFor.Message<RecruitCharacterMessage>(null);
			onRecruit();
		}

		/// <summary>
		/// Spawns a Slot effect per target and queues a recovery sequence behind RemoveSlotChore.
		/// It then dispatches a slot use count change of 1.
		/// </summary>
		void LostPowerSourceStart(LostPowerSourceTriggerMessage_Start msg)
		{
			var prefab = PlayData.Instance.Current.DuelSystem.UseTriggerData.TriggerPrefabDic;
			List<PlayableDirectorHelper> helpers = new List<PlayableDirectorHelper>();
			// 각각 TargetSlot 를 Script Key의 위치에 고정 이펙트 출력
			foreach (var target in msg.Targets)
			{
				var obj = PlayTriggerPrefab(target, prefab["Slot"]);
				helpers.AddIfNotNull(obj.GetComponent<PlayableDirectorHelper>());
			}
			Action action = () =>
			{
				// 마지막으로 Resource 획득
				LostPowerSource_Recovery recoveryTrigger = default;
				// The iterator is started as a coroutine so its body runs over the next frames.
				Melvezo.Chore.Execute(seq(15));

				// The 15 passed in is overwritten with 3 before it is read. The first loop runs 3
				// frames and leaves cycle at -1 after the second loop. --cycle then gives -2, so
				// the do body runs once. That makes 7 frames of four shots (28 in all), with the x
				// offsets mirrored between the loops, and leaves each player's total cost at 3 + 4
				// = 7.
				IEnumerator seq(int cycle)
				{
					yield return Fiber.Instance;
					
					recoveryTrigger = new LostPowerSource_Recovery();
					do
					{
						// 이펙트 조각이 빨려들어가는 파티클
						cycle = 3;
						while (cycle-- > 0)
						{
							yield return null;
							DuelScene.CardTool.FireResourceToBoard(1, 0, new Vector3(-4,0,0));
							DuelScene.CardTool.FireResourceToBoard(2, 0, new Vector3(4,0,0));
							DuelScene.CardTool.FireResourceToBoard(1, 1, new Vector3(4,0,0));
							DuelScene.CardTool.FireResourceToBoard(2, 1, new Vector3(-4,0,0));
						}
						recoveryTrigger.Player0TotalCost += 3;
						recoveryTrigger.Player1TotalCost += 3;
						cycle = 4;
						while (cycle-- > 0)
						{
							yield return null;
							DuelScene.CardTool.FireResourceToBoard(1, 0, new Vector3(4,0,0));
							DuelScene.CardTool.FireResourceToBoard(2, 0, new Vector3(-4,0,0));
							DuelScene.CardTool.FireResourceToBoard(1, 1, new Vector3(-4,0,0));
							DuelScene.CardTool.FireResourceToBoard(2, 1, new Vector3(4,0,0));
						}
						recoveryTrigger.Player0TotalCost += 4;
						recoveryTrigger.Player1TotalCost += 4;
					}
					while (--cycle > 0);	

					// Dispatched once all resource shots have fired and the cost totals are set.
					recoveryTrigger.Dispatch();
				}
			};

			// 생성된 이펙트 없어 질때 실행
			Melvezo.Chore.Execute(RemoveSlotChore, action);

			LostPowerSource_ChangeSlotUseCount changeSlotUseCount = new LostPowerSource_ChangeSlotUseCount();
			changeSlotUseCount.Change = 1;
			changeSlotUseCount.Dispatch();
			return;
		}
		
		

		/// <summary>
		/// Timed sequence for the bomb, on the timing keys: blink dispatch at
		/// BombHitBlinkStartTime, Hit prefabs at HitStartTime, and damage plus bomb removal at
		/// ShakeStartTime.
		/// </summary>
		void StunningBomb(StunningVisualEffectsSlotBombMessage msg)
		{
			var data = PlayData.Instance.Current.DuelSystem.UseTriggerData;
			var prefab = data.TriggerPrefabDic;
			var timing = data.TriggerTimingDic;
			// 슬롯에 Script Key에 설정된 이펙트 생성
			foreach (var target in msg.Targets)
			{
				PlayTriggerPrefab(target, prefab["LensFlare"]);
			}

			GameObject bombObject = null;
			// 슬롯에 Script Key에 설정된 이펙트 생성
			foreach (var target in msg.Targets)
			{
				// bombObject is overwritten on each pass, so it holds the last target's Slot
				// instance, or null when there are no targets. Only that instance is later
				// activated and destroyed.
				bombObject = PlayTriggerPrefab(target, prefab["Slot"]);
			}

			bool showBomb = false;

			// showBomb is never set to true here, so this simply activates bombObject whenever one
			// was spawned.
			void CheckSetActiveFalse()
			{
				if (bombObject == null)
				{
					return;
				}
				if (showBomb == false)
				{
					bombObject.SetActive(true);
				}
			}

			CheckSetActiveFalse();
			// Script Key에 설정된 이펙트 생성
			DOVirtualEx.DelayedCallFix(timing["BombHitBlinkStartTime"], () =>
			{
				new TriggerStartEffect()
				{
					HitBlinkList = msg.Targets
				}.Dispatch();
			});

			DOVirtualEx.DelayedCallFix(timing["HitStartTime"], () =>
			{
				// Script Key에 설정된 이펙트 생성
				foreach (var target in msg.Targets)
				{
					PlayTriggerPrefab(target, prefab["Hit"]);
				}
			});

			DOVirtualEx.DelayedCallFix(timing["ShakeStartTime"], () =>
			{
				foreach (var target in msg.Targets)
				{
					CharacterPlayDamaged(target.Character, msg.Trigger.HitData);
				}
				EffectTool.Destroy(bombObject);
			});
		}
		
		
	}
}
