/*
 * Stages the visuals for a duel's trigger skills, with one method per skill message. Each method
 * reads its settings from Module.Option: the Timing and Easing tables, the Prefab table, and plain
 * effect paths. It spawns effects on the acting character and on each target slot, and it applies
 * hits through CharacterPlayDamaged. Timed steps run on DOTween sequences or chained delayed
 * calls, and effects that must outlive their parent are moved under the shared Root transform.
 */
using ZenviRen.Data;
using ZenviRen.Sound;
using DG.Tweening;
using Silvervine;
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Presentation;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using IxmeZa;

namespace ZenviRen.DuelScene
{
	partial class TriggerShotModule : TriggerShotModuleBase
	{
		#region 운명
		public void MakeMeteorStrike(MeteorStrikeTriggerMessage msg)
		{
			var timing = Module.Option.Timing;
			var easing = Module.Option.Easing;

			// Spawns one meteor in one quadrant of the board. rowConst and columnConst are each -1
			// or 1, so they pick the sign of each offset.
			Action<int, int> makeMeteorStrikeOnSection = (rowConst, columnConst) =>
			{
				const float rowMax = 2.4f;
				const float columnMax = 1.8f;

				// For example, rowConst -1 and a roll of 1.2 give row -1.2, so row always falls
				// within [-2.4, 2.4] and column within [-1.8, 1.8].
				var row = rowConst * Random.Range(0, rowMax);
				var column = columnConst * Random.Range(0, columnMax);
				
				var toPos = new Vector3(column, 0,row);
				// The meteor starts at a fixed offset above and beside its landing point, so every
				// meteor falls along the same slant.
				var initPos = toPos + new Vector3(1.7f,4.5f,3.2f);

				var eff = EffectPrefabPool.Spawn( "Prefabs/FX/Fx_Duel_Meteorite", this.Root);
				var effHead = eff.transform.FindChildByName("Static");

				eff.transform.position = initPos;
				eff.transform.LookAt(initPos);

				SoundModule.PlayTagSound(eff);

				eff.transform.DOMove(toPos, timing["MoveDuration"])
					.SetEase(easing["MoveEasing"])
					.OnComplete(delegate
					{
						// The head is hidden on impact and shown again just before the despawn, so
						// the pooled instance goes back to the pool with its head visible for the
						// next spawn.
						effHead.SetActive(false);

						DOVirtualEx.DelayedCallFix(1.0f, delegate
						{
							effHead.SetActive(true);
							EffectPrefabPool.Despawn(eff, true);
						});

						EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Meteorite_Boom_Root", toPos, Quaternion.identity);
					});
			};

			{
				// Each meteor adds a callback and then an interval, so with MeteorCount 3 and
				// EachMeteorDelay 0.2 the meteors launch at 0, 0.2 and 0.4 seconds.
				var sequenceRoot = DOTween.Sequence();

				// The cast truncates the configured float, so 2.9 yields two meteors.
				var meteorCount = (int) timing["MeteorCount"];
				for (int i = 0; i < meteorCount; i++)
				{
					// The int overload of Random.Range returns 0 or 1, and (0 - 0.5) * 2 = -1
					// while (1 - 0.5) * 2 = 1.
					var rowConst = (int) ((Random.Range(0, 2) - 0.5f) * 2);
					var columnConst = (int) ((Random.Range(0, 2) - 0.5f) * 2);

					sequenceRoot.AppendCallbackFix(delegate
					{
						makeMeteorStrikeOnSection(rowConst, columnConst);
					});

					sequenceRoot.AppendIntervalFix(timing["EachMeteorDelay"]);
				}
			}

			// Damage is applied at once when the method runs and does not wait for the meteor
			// sequence.
			foreach (var target in GetCharacterFromTargetSlots(msg.Targets))
				CharacterPlayDamaged(target, msg.Trigger.HitData);
		}
		#endregion

		#region 폭풍소환
		public void MakeStormSummoning(StormSummoningTriggerMessage msg)
		{
			var sparkEffectPath = Module.Option.sparkEffectPath;

			foreach (var target in msg.Targets)
				EffectTool.PlayOnce(sparkEffectPath, target.transform, Vector3.zero, Quaternion.identity, true, effect =>
				{
					// After spawning at the target, the spark is moved under Root so it stays
					// where it appeared instead of staying a child of the target.
					effect.transform.SetParent(Root);
				});
		}
		#endregion

		#region 음향 테스트
		public void MakeSonicScream(SonicScreamMessage msg)
		{
			var prefab = Module.Option.Prefab;
			// float.Parse throws if TargetRotation isn't numeric text.
			var rotation = float.Parse(Module.Option.TargetRotation);

			var root = PlayTriggerPrefab(msg.From, prefab["Scream"]);
			// Only the Y angle of the scream root is replaced, and X and Z keep their values.
			root.transform.localEulerAngles = root.transform.localEulerAngles.OverrideY(rotation);

			foreach (var target in msg.Targets)
			{
				var targetCharacter = target.Character;
				// Slots with no character get neither damage nor a hit effect.
				if (targetCharacter == null) continue;

				CharacterPlayDamaged(targetCharacter, msg.Trigger.HitData);

				PlayTriggerPrefab(targetCharacter, prefab["Hit"]);
			}
		}
		#endregion

		#region 메두사
		public void MakeMedusa(MedusaTriggerMessage msg)
		{
			EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Venom_Start", msg.From.Character.BillboardTransform, true);
			
			foreach (var target in GetCharacterFromTargetSlots(msg.Targets))
			{
				CharacterPlayDamaged(target, msg.Trigger.HitData);
				EffectTool.PlayOnce("Prefabs/FX/Eff_Hit", target.BillboardTransform, true);
			}
		}
		#endregion

		#region 퀵실버
		public void MakeQuicksilver(SortedList<int, SelectedTarget> lastOrderSlots)
		{
		}
		#endregion

		#region 킹핀
		public void MakeKingpin(KingpinTriggerMessage msg)
		{
			var prefabs = Module.Option.Prefab;
			PlayTriggerPrefab(msg.From.Character, prefabs["StartEffect"]);
			foreach (var slot in msg.Targets)
			{
				// Start, border and aura effects play on every slot before any slot gets its end
				// effect, all within the same call.
				PlayTriggerPrefab(slot, prefabs["SlotStart"]);
				PlayTriggerPrefab(slot, prefabs["BorderStart"]);

				PlayTriggerPrefab(slot, prefabs["SlotAura"]);
			}

			foreach (var slot in msg.Targets)
			{
				PlayTriggerPrefab(slot, prefabs["SlotEnd"]);
			}
		}
		#endregion

		#region 그웬풀
		public void MakeGwenpool(GwenPoolTriggerMessage msg)
		{
			var prefabs = Module.Option.Prefab;
			var timing = Module.Option.Timing;

			var iconEffect = Module.Option.iconEffect;
			var fromTransform = this.gameHUD.transform;
			
			EffectTool.PlayOnce(iconEffect, hud.ResourcesIcon);
			PlayTriggerPrefab(msg.From.Character, prefabs["ShootStart"]);
			
			{
				Sequence sequenceRoot = DOTween.Sequence();
				// Shuffle reorders msg.Targets itself, so the shot order is random and the
				// caller's list is changed.
				msg.Targets.Shuffle();

				foreach (var to in msg.Targets)
				{
					sequenceRoot.AppendCallbackFix(() =>
					{
						// Each projectile is created when its callback runs, not when the sequence
						// is built, so shots leave ShootDelay apart, and the HUD and target
						// positions are read at that moment.
						var pro = ProjectileFactory.CreateProjectile(msg.ProjectileType, msg.ProjectileData.ProjectilePrefab, msg.ProjectileData);
						pro.Fire(fromTransform.position, to.Character.transform.position, () =>
						{
							// Damage and the hit effect wait for the projectile's arrival
							// callback.
							CharacterPlayDamaged(to.Character, msg.Trigger.HitData);

							PlayTriggerPrefab(to, prefabs["HitEffect"]);
						});
					});

					sequenceRoot.AppendIntervalFix(timing["ShootDelay"]);
				}
			}
		}
		#endregion

		#region 바론 모다뉴
		public void MakeBaronMordu(DoctorVoodooJerichoDrummTriggerMessage msg)
		{
			EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_BaronMordo_Front", msg.From.Character.BillboardTransform, true);
			
			foreach (var target in GetCharacterFromTargetSlots(msg.Targets))
			{
				EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_GammarayWarning_Start", target.BillboardTransform, true);
			}
			
			foreach (var target in GetCharacterFromTargetSlots(msg.Targets))
			{
				CharacterPlayDamaged(target, msg.Trigger.HitData);
			}
		}
		#endregion

		#region 그린 고블린

		public void MakeGreenGoblin(GreenGoblinNormanOsbornTriggerMessage msg)
		{
			var timing = Module.Option.Timing;

			// The chain that follows runs start effect, then WaitTime, then the bomb flight or
			// HiddenTime, and finally onArriveBomb for each slot.
			this.PlayTriggerPrefab(msg.From.Character, "BuffStart");
			
			Action onArriveBomb = () =>
			{
				foreach (var target in msg.Targets)
				{
					var gathering = Module.Option.gatheringEffectPath;
					var gatheringAsset = gathering;

					// One gathering effect is created per target slot, and it is moved under Root
					// after GatheringDelay.
					var effect = EffectTool.PlayOnce(gatheringAsset, target.transform, Vector3.zero, Quaternion.identity, true);

					DOVirtualEx.DelayedCallFix(timing["GatheringDelay"], delegate
					{
						var explosion = Module.Option.explosionEffectPath;
						var explosionAsset = explosion;

						effect.transform.SetParent(Root);

						// This inner loop covers only the character in this target slot, so each
						// character gets one explosion and one damage.
						foreach (var character in new[] { target.Character }.Where(c => c != null))
						{
							EffectTool.PlayOnce(explosionAsset, character.transform);

							DOVirtualEx.DelayedCallFix(1.5f, delegate
							{
								// The delayed call despawns this slot's gathering effect.
								EffectPrefabPool.Despawn(effect);

								CharacterPlayDamaged(character, msg.Trigger.HitData);
							});
						}
					});
				}
			};
			
			Action onWaitEnd = () =>
			{
				float hiddenTime = timing["HiddenTime"];
				var flyingBomb = Module.Option.flyingBombEffectPath;
				var flyingBombAsset = flyingBomb;
				var fromTransform = msg.From.Character.transform;

				// The centre is the middle element of the character list. With 5 slots that is
				// index 2, and if the list is shorter, ElementAtOrDefault yields null.
				var centerCharacter = msg.Targets.Count <= 0 ? null : msg.Targets.GetCharacterFromTargetSlots().ElementAtOrDefault(msg.Targets.Count / 2);

				// The flying bomb is shown only for more than one target with a centre found.
				// Otherwise the same HiddenTime passes before onArriveBomb runs.
				if ((msg.Targets.Count > 1) && (centerCharacter != null))
				{
					EffectTool.PlayOnce(flyingBombAsset, fromTransform, Vector3.up, Quaternion.identity, true, effect =>
					{
						effect.transform.DOMove(centerCharacter.BillboardTransformPosition, hiddenTime)
							.OnComplete(delegate
							{
								effect.transform.SetParent(Root);

								// The bomb lands at the centre character, and 0.35 s later the
								// per-slot gathering starts.
								DOVirtualEx.DelayedCallFix(0.35f, onArriveBomb);
							});
					});
				}
				else
				{
					DOVirtualEx.DelayedCallFix(hiddenTime, onArriveBomb);
				}
			};
			
			Action onEffectEnd = () =>
			{
				float waitTime = timing["WaitTime"];

				DOVirtualEx.DelayedCallFix(waitTime, onWaitEnd);
			};

			// onEffectEnd runs when the start effect finishes, so the whole chain is started from
			// this one effect.
			EffectTool.PlayOnce(Module.Option.startEffectPath, msg.From.Character.transform, true, onFinished: onEffectEnd);
		}
		#endregion

		#region 어둠의 요정

		public void MakeDarkElf(YmirTriggerMessage msg)
		{
			var prefab = Module.Option.Prefab;

			PlayTriggerPrefab(msg.From.Character, prefab["Start"]);
			
			// For each occupied slot, this loop shows an ice billboard on the character and an ice
			// box on its slot, both at double speed.
			foreach (var target in msg.Targets)
			{
				if (target.Character == null) continue;

				var character = target.Character;

				var effect = DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_ETC_IceBillboard_Front", character.BillboardTransform, null, null, true);
				effect.SetActiveTimelineObject(false);
				effect.SetTimeScale(2);

				var mask = effect.transform.FindChildByName<Image>("Image_Mask");
				
				// The mask shows the card's own billboard sprite, loaded by card name.
				mask.sprite = AssetBundleManager.LoadCardAsset<Sprite>(character.Card.Name, "billboard");

				var box = DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_ETC_IceSlot", target.transform, null, null, true);
				box.SetActiveTimelineObject(false);
				box.SetTimeScale(2);
			}
			
			// The centre hit effects play only after every slot's ice effects have been spawned.
			foreach (var target in msg.Targets)
			{
				if (target.Character == null) continue;

				var character = target.Character;
				EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_DarkElf_CenterHit", character.BillboardTransform, true);
			}
		}

		#endregion

		#region 거대 한기
		public void MakeHellStorm(HellstormTriggerMessage msg)
		{
			var prefab = Module.Option.Prefab;
			var timing = Module.Option.Timing;

			foreach (var target in msg.Targets)
			{
				var box = DirectorTool.PlayOnce(prefab["Effect"].Prefab, target.transform, null, null, true);
				// The scale is reset to one before reparenting, and SetParent keeps the world
				// pose, so the box stays where it was spawned under Root.
				box.transform.localScale = Vector3.one;
				box.transform.SetParent(Root);
				box.SetActiveTimelineObject(false);
				box.SetTimeScale(timing["TimeScale"]);
			}

			foreach (var target in GetCharacterFromTargetSlots(msg.Targets))
			{
				// This overload also passes the Hit prefab along with the hit data.
				CharacterPlayDamaged(target, msg.Trigger.HitData, prefab["Hit"]);
			}
		}
		#endregion

		#region 레드 스컬
		public void MakeRedskull(SortedList<int, SelectedTarget> lastOrderSlots)
		{
		}
		#endregion
	}
}
