/*
 * Plays the visuals of several trigger-shot skills on the duel board. Each Process method takes a
 * trigger message holding target slots, the caster and the trigger's prefab and timing tables, and
 * spawns effects and damage reactions on those slots and their characters. Slot-anchored effects
 * are spawned at the slot, set to unit scale and moved under Root. The timed skills build DOTween
 * sequences or delayed calls from TriggerParams entries such as "EachTargetDelay", so their hits
 * land after the method has returned.
 */
using System;
using System.Linq;
using ZenviRen;
using ZenviRen.Data;
using DG.Tweening;
using UnityEngine;
using IxmeZa;
using ZenviRen.CommonTools;
using ZenviRen.Presentation;
using Melvezo;

namespace ZenviRen.DuelScene
{
	partial class TriggerShotModule : TriggerShotModuleBase
	{
		/// <summary>
		/// ** Flames Of The Faltine **
		/// 對目標 Slot 播放 Slot 與 SlotFront 的 Effect，若 Slot 上有 Character 則播放受擊
		/// </summary>
		void ProcessTriggerFlamesOfTheFaltine(FlamesOfTheFaltineTriggerMessage msg)
		{
			// The trigger's prefab table must hold both a "Slot" and a "SlotFront" entry.
			var prefab = msg.Trigger.TriggerPrefab;
			msg.Targets.ForEach(target => {
				EffectTool.PlayOnce(prefab["Slot"].Prefab, target.transform);
				var targetEffect = EffectTool.PlayOnce(prefab["SlotFront"].Prefab, target.transform);
				// Scale is set to one while the effect is still under the slot, and then it is
				// moved under Root.
				targetEffect.transform.localScale = Vector3.one;
				targetEffect.transform.SetParent(Root);

				// Damage plays only when a character stands on the slot; an empty slot still gets
				// both effects.
				if (target.Character != null)
				{
					CharacterPlayDamaged(target.Character, msg.Trigger.HitData);
				}
			});
		}

		/// <summary>
		/// ** Regenerative Spore **
		/// 對目標 Character 播放 Effect
		/// </summary>
		void ProcessTriggerRegenerativeSpore(RegenerativeSporeTriggerMessage msg)
		{
			var characters = GetCharacterFromTargetSlots(msg.Targets);
			characters
				.ForEach(chaInfo => {
					var insTec = EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_EnoughRest_Start",
														chaInfo.BillboardTransform);
				});
		}

		/// <summary>
		/// ** Simple Random Attack With Interval **
		/// 施放者播放「SelfEffect」，再依「EffectInterval」間隔，
		/// 依序對目標 Character 播放「TargetEffect」並播放受擊
		/// </summary>
		void ProcessTriggerSimpleRandomAttackWithInterval(SimpleRandomAttackWithIntervalMessage msg)
		{
			var timing = msg.Trigger.TriggerParams;
			// 播放施放者身上的 Effect Prefab
			if (msg.From.Character != null)
			{
				PlayTriggerPrefab(msg.From.Character, msg.Trigger.TriggerPrefab["SelfEffect"]);
			}

			// The counter makes the n-th target wait EffectInterval × n: with an interval of 0.3
			// and three targets, the hits fire at 0, 0.3 and 0.6.
			var i = 0;
			msg.Targets
				.ForEach(target => {
					DOVirtualEx.DelayedCallFix(timing["EffectInterval"] * i++, () => {
						// The character is checked when the delayed call fires, not when it is
						// scheduled.
						if (target.Character != null)
						{
							PlayTriggerPrefab(target.Character, msg.Trigger.TriggerPrefab["TargetEffect"]);
							CharacterPlayDamaged(target.Character, msg.Trigger.HitData);
						}
					});
				});
		}
		
		/// <summary>
		/// ** The Guide To The Afterlife **
		/// 施放 Visual 效果
		/// </summary>
		void ProcessTheGuideToTheAfterlife(GuideToTheAfterlifeTriggerMessage msg)
		{
			var targetCharacters = GetCharacterFromTargetSlots(msg.Targets);
			targetCharacters
				.ForEach(chaInfo => {
					EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_WorldAfterDeath",
										chaInfo.BillboardTransform);
				});
		}

		/// <summary>
		/// ** Hydra's Electromagnetic Explosive **
		/// 效果：對目標 Slot 施加 Effect，並對 Slot 上的 Character 播放受擊
		/// </summary>
		void ProcessHydrasElectromagneticExplosive(HydrasElectromagneticExplosiveTriggerMessage msg)
		{
			// Every target slot gets the bomb effect first; the damage pass then runs over the
			// characters taken from the same slots.
			msg.Targets
				.ForEach(target => {
					var targetEffect = EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_HydraBomb", target.transform);
					targetEffect.transform.localScale = Vector3.one;
					targetEffect.transform.SetParent(Root);
				});
			GetCharacterFromTargetSlots(msg.Targets)
				.ForEach(chr => {
				    CharacterPlayDamaged(chr, msg.Trigger.HitData);
				});
		}

		/// <summary>
		/// ** Pumpkin Bomb Delivery **
		/// 先對左側目標、再對右側目標，依「EachBombDelay」間隔依序發射炸彈，
		/// 炸彈擊中後播放受擊與爆炸 Effect
		/// </summary>
		void ProcessTriggerPumpkinBombDelivery(PumpkinBombDeliveryTriggerMessage msg)
		{
			var timing = msg.Trigger.TriggerParams;
			// Each call appends one firing callback and one EachBombDelay interval to the shared
			// sequence, so the order of the calls sets the firing order.
			Action<DG.Tweening.Sequence, Slot, bool> makeBomb = (seq, slot, fromLeft) => {
				// The target position and character are read when the sequence is built, not when
				// the bomb lands.
				var toPos = slot.transform.position;
				var character = slot.Character;
				seq.AppendCallbackFix(() => {
					var factor = (fromLeft ? 1 : -1);
					// Left-side bombs start at (-6, 0, 0) and right-side bombs start at (6, 0, 0).
					Vector3 fromPos = factor * new Vector3(-6.0f, 0.0f, 0.0f);
					var proj = ProjectileFactory.CreateProjectile(ProjectileType.Bomb, null, null);
					proj.Fire(fromPos, toPos, () => {
						CharacterPlayDamaged(character, msg.Trigger.HitData);
						EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Pumpkindelivery_Boom", toPos, Quaternion.identity);
					});
				});
				seq.AppendIntervalFix(timing["EachBombDelay"]);
			};

			var sequence = DOTween.Sequence();
			// Left targets come before right targets: with two left, one right and a delay of 0.5,
			// the bombs fire at 0, 0.5 and 1.0.
			foreach (var target in msg.LeftTargets)
				makeBomb(sequence, target, true);
			foreach (var target in msg.RightTargets)
				makeBomb(sequence, target, false); 
		}

		/// <summary>
		/// ** Chain Lightning / Hecarim's Ravage **
		/// 先對第一個目標播放閃電頭特效，再依「EachTargetDelay」間隔，
		/// 由每個 Slot 對下一個 Slot 發射閃電鏈並播放受擊，最後一個 Slot 播放結束特效
		/// </summary>
		void ProcessTriggerChainLightning_Hecarim(ChainLightningTriggerMessage msg)
		{
			var timing = msg.Trigger.TriggerParams;
			// Targets[0] is read directly, so the message must carry at least one target.
			var firstTarget = msg.Targets[0];
			var sq = DOTween.Sequence();

			/// 閃電頭特效
			sq.AppendCallbackFix(() => {
				// If the first slot is empty, the start effect and its damage are skipped, but the
				// chain below still runs.
				if (firstTarget.Character == null)
				{
					return;
				}

				CharacterPlayDamaged(firstTarget.Character, msg.Trigger.HitData);
				EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_ChainLightning_Shoot_Start",
									firstTarget.Character.BillboardTransform);
			});

			// With three targets and delay d, the chain runs like this: the start effect plays at
			// 0, slot 0 shoots at slot 1 at d, slot 1 shoots at slot 2 at 2d, and slot 2 plays the
			// end effect at 3d.
			for (int i = 0; i < msg.Targets.Count; ++i)
			{
				// Each closure gets its own copy of the index, because the callbacks run later,
				// after the loop has finished.
				var index = i;

				/// 設置下一個間隔機制
				sq.AppendIntervalFix(timing["EachTargetDelay"]);

				sq.AppendCallbackFix(() => {
					var firstSlot = msg.Targets[index];
					if (index + 1 < msg.Targets.Count)
					{
						var tec = EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_ChainLightning_Shoot",
													firstSlot.transform);
						tec.transform.localScale = Vector3.one;
						tec.transform.SetParent(Root);

						/// 設定角度
						var nextSlot = msg.Targets[index + 1];
						// The bolt is aimed at the next slot, and then its local X rotation is
						// forced to 90 while the other axes keep the aimed values.
						tec.transform.LookAt(nextSlot.transform);
						var eularAngle = tec.transform.localEulerAngles;
						tec.transform.localEulerAngles = eularAngle.OverrideX(90.0f);
					}
					else
					{
						var endTec = EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_ChainLightning_Shoot_End",
														firstSlot.transform);
						endTec.transform.localScale = Vector3.one;
						endTec.transform.SetParent(Root);
					}

					// Every step, including the last, plays damage on the character of the slot
					// that step belongs to.
					CharacterPlayDamaged(firstSlot.Character, msg.Trigger.HitData);
				});
			}
		}

		/// <summary>
		/// ** Lightning Storm **
		/// 先對第一個目標播放起始特效，再依 SortedTargets 的順序，
		/// 每一組同時播放特效與受擊，組與組之間間隔「EachTargetDelay」
		/// </summary>
		void ProcessTriggerLightningStorm(LightningStormTriggerMessage msg)
		{
			var timing = msg.Trigger.TriggerParams;

			// Targets must be non-empty. The start effect plays at once, outside the sequence.
			var firstTarget = msg.Targets[0];
			if (firstTarget.Character != null)
			{
				CharacterPlayDamaged(firstTarget.Character, msg.Trigger.HitData);
				EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_LightningStorm_Start",
									firstTarget.Character.BillboardTransform);
			}

			// Max throws on an empty SortedTargets, so at least one group is required.
			var maxLength = msg.SortedTargets.Max(e => e.Key);
			var sq = DOTween.Sequence();
			// Keys run from 0 up to the largest one. A missing key adds no interval. Slots that
			// share a key fire together, and one delay follows each group. For example, with keys
			// {0, 2} and delay d, group 0 fires at 0 and group 2 fires at d.
			for (int i = 0; i <= maxLength; ++i)
			{
				if (!msg.SortedTargets.ContainsKey(i)) continue;
				var currentList = msg.SortedTargets[i];
				foreach (var firstSlot in currentList)
				{
					sq.AppendCallbackFix(() => {
						var timelinePrefab = EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_LightningStorm",
																firstSlot.transform);

						timelinePrefab.transform.localScale = Vector3.one;
						timelinePrefab.transform.SetParent(Root);

						CharacterPlayDamaged(firstSlot.Character, msg.Trigger.HitData);
					});
				}

				/// 設置下一個間隔機制
				sq.AppendIntervalFix(timing["EachTargetDelay"]);
			}
		}

		/// <summary>
		/// ** EnchantressAmora **
		/// 依 TargetType 播放對應的 Timeline Prefab
		/// </summary>
		void ProcessEnchantressAmora(EnchantressAmoraTriggerMessage msg)
		{
			var prefab = msg.Trigger.TriggerPrefab;
			// If the stored PlayerKey is not an Int64, the cast yields null and the comparison is
			// false.
			var isFromMyPlayer = msg.From.Character.PlayerKey == (DataCenter.Player["PlayerKey"] as Int64?);
			var character = msg.From.Character;

			// Reset plays every prefab of the trigger once at the caster's center and then moves
			// each copy to (-25, -25, -25).
			Action reset = () => {
				prefab.Values.ToList()
					.ForEach(tp => {
						var tec = EffectTool.PlayOnce(tp.Prefab, character.CharacterCenterTransform);
						tec.transform.position = new Vector3(-25, -25, -25);
					});
			};

			// For DrawCard, each prefab runs as a director. When it starts, reset runs, its color
			// variation is applied and it is moved to the owner's or the rival's hand position.
			// Reset also runs in the second callback.
			if (msg.TargetType == ChaEnchantressAmoraType.DrawCard)
			{
				var pace = isFromMyPlayer ? HandCenter.OwnerPace : HandCenter.RivalPace;
				prefab.Values.ToList()
					.ForEach(tp => {
						ZenviRen.CommonTools.DirectorTool.PlayOnce(tp.Prefab,
																	character.CharacterCenterTransform,
																	go => {
		                                                                reset();
																		ProcessColorVariation(go, tp);
																		var play = go.
																					 GetComponent<
																						 PlayableDirectorHelper>();
																		play.transform.position = pace;
																	}
																	,
																	() => {
																		reset();
																	},
																	true);
					});
			}
			else if (msg.TargetType == ChaEnchantressAmoraType.DrawCardStart)
			{
				// DrawCardStart follows the same flow as DrawCard, but the director stays where it
				// was spawned.
				prefab.Values.ToList()
						.ForEach(tp => {
							ZenviRen.CommonTools.DirectorTool.PlayOnce(tp.Prefab,
																		character.CharacterCenterTransform,
																		go => {
                                                                            reset();
																			ProcessColorVariation(go, tp);
																		},
																		() => {
																			reset();
																		},
																		true);
						});
			}
			else
			{
				// For every other type, only the "Start" prefab plays, placed at a fixed point
				// whose value depends on whether the caster is the local player.
				var handPos = new Vector3(-2484, 37, 345);
				var oppHand = EffectOpponentHandCenter.transform;

				if (!isFromMyPlayer)
				{
					handPos = new Vector3(1840, 336, -306);
				}

				var timelinePrefabTec = ZenviRen.CommonTools.DirectorTool.PlayOnce(prefab["Start"].Prefab,
																					character.CharacterCenterTransform,
																					null,
																					null,
																					true);
				ProcessColorVariation(timelinePrefabTec.gameObject, prefab["Start"]);
				timelinePrefabTec.transform.position = handPos;
			}
		}
	}
}
