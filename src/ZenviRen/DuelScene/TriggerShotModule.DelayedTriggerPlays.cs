/*
 * Plays the on-field visual sequences for several delayed trigger effects in a duel. Each method
 * wraps this.triggerResult.callee into a typed trigger message, fetches a named prefab pool or
 * timing table, and starts a coroutine. That coroutine usually plays a start effect, waits
 * delaySec, and then plays per-target effects and, in several cases, damage. All the methods read
 * this.triggerResult, so it must already hold the current trigger when they are called. The
 * Dormammu missiles and the create-new path also queue this.triggerResult.regulate through
 * AddResultTask.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using DG.Tweening;
using UnityEngine.UI;
using static ZenviRen.Message;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using ZenviRen.CommonTools;
using ZenviRen.AssetBundle;
using IxmeZa;
using Melvezo;

namespace ZenviRen.DuelScene
{
    // 21-02-02; 발동 연출 관련 처리
    internal partial class TriggerShotModule : TriggerShotModuleBase
    {
        #region Doom Circuit

        // 범위형 디버프
        private void YinyangTriggerPlay(float delaySec, Action cbOnSuccess)
        {
			// The message is built from the current trigger result, and the prefab pool is the
			// same "SandMan" pool the slot-debuff method uses.
			var msg = SandManDebuffTriggerMessage.Capsulize(this.triggerResult.callee);
			var prefab = ResourceManager.GetTriggerPrefabPool("SandMan");

			// The slot of the card that set the trigger is looked up by the trigger's instance id
			// among the setter's spawned trigger cards, and its character is where the start
			// effect plays.
			var fromSlot = msg.Setter.GetSpawnedTriggerCards()[msg.Trigger.InstanceId];
			var fromCharacter = fromSlot.Character;

            StartCoroutine(YinyangCorou());
            
			/// private section .. role by role

            IEnumerator YinyangCorou()
            {
                PlayTriggerPrefab(fromCharacter, prefab["Start"]);
                yield return new WaitForSeconds(delaySec);

                // Targets are handled one after another, and each takes 0.45 s (Attack, 0.3 s,
                // AttackSlot, 0.15 s). With three targets, the last AttackSlot appears 1.2 s after
                // delaySec ends.
                foreach (var targetSlot in msg.Targets) {
                    PlayTriggerPrefab(targetSlot, prefab["Attack"]);
                    yield return new WaitForSeconds(0.3f);
                    PlayTriggerPrefab(targetSlot, prefab["AttackSlot"]);
                    yield return new WaitForSeconds(0.15f);
                }
            }
        }

        #endregion

        #region Debuff Slot

        // 대상 슬롯에 각인되는 디버프
        private void LockOnTriggerPlay(float delaySec, Action cbOnSuccess)
        {
			var msg = SandManDebuffTriggerMessage.Capsulize(this.triggerResult.callee);
			var prefab = ResourceManager.GetTriggerPrefabPool("SandMan");

			var fromSlot = msg.Setter.GetSpawnedTriggerCards()[msg.Trigger.InstanceId];
			var fromCharacter = fromSlot.Character;

            StartCoroutine(YinyangCorou());

			/// private section .. role by role

            IEnumerator YinyangCorou()
            {
                PlayTriggerPrefab(fromCharacter, prefab["Start"]);
                yield return new WaitForSeconds(delaySec);

                // Unlike the area debuff, no wait is placed between targets, so every target shows
                // its Debuff effect in the same frame.
                foreach (var targetSlot in msg.Targets) {
                    PlayTriggerPrefab(targetSlot, prefab["Debuff"]);
                }
            }
        }

        #endregion

        #region Dormammu - 미사일 폭격

		// 타겟 슬롯에 대각선 낙하 공격
        private void DormammuTriggerPlay(float delaySec, Action cbOnSuccess)
        {
            StartCoroutine(Corou());

			/// private section .. role by role

			IEnumerator Corou()
			{
				// Each PlayThread call starts its coroutine as soon as the arguments are
				// evaluated, so the four volleys run in parallel and each target receives four
				// missiles.
				yield return Yield(
					PlayThread(0f),
					PlayThread(0.2f),
					PlayThread(0.3f),
					PlayThread(0.4f)
				);
			}

			Coroutine PlayThread(float term)
			{
                // The missile starts 10 units above the slot origin, offset by 0.4 on a circle in
                // the XZ plane.
                const float height = 10f;
                const float radius = 0.4f;

                var msg = SmartMissileTriggerMessage_Remake.Capsulize(this.triggerResult.callee);
				var timing = Timings["Timeline"];
				var prefab = ResourceManager.GetTriggerPrefabPool("Dormammu");

				return StartCoroutine(CorouThread(term));
                IEnumerator CorouThread(float startTerm)
                {
                    // The volleys are offset from timing["Start"] by their term. With Start = 0.5,
                    // missiles leave at 0.5, 0.7, 0.8 and 0.9 s.
                    yield return CoroutineYieldCache.WaitForSeconds(timing["Start"] + startTerm);

                    foreach (var targetSlot in msg.Targets) {
                        var origin = targetSlot.transform.position;
                        // A random angle in degrees is converted to radians for Cos/Sin. For
                        // example, 90° gives a start offset of (0, 0, 0.4).
                        var angle = UnityEngine.Random.Range(0, 360f) * Mathf.Deg2Rad;
						var starting = origin + height * Vector3.up + new Vector3(radius * Mathf.Cos(angle), 0.0f, radius * Mathf.Sin(angle));
						// The impact point is jittered around the slot's Center by up to
						// ±RandomOffsetX on x and ±RandomOffsetY on y, with no z jitter.
						var targeting = targetSlot.Center.position + new Vector3(
							UnityEngine.Random.Range(-timing["RandomOffsetX"], timing["RandomOffsetX"]),
							UnityEngine.Random.Range(-timing["RandomOffsetY"], timing["RandomOffsetY"]));

						var missile = ProjectileFactory.CreateProjectile(ProjectileType.Missile);
						// Everything in this callback runs on impact, once per missile per target.
						// This means regulate is queued four times for each target.
						missile.Fire(starting, targeting, () => {
							var hitData = this.triggerResult.callee.Trigger.HitData;
							// The bubble damage animation plays only when the trigger's hit data
							// carries positive damage.
							if (hitData.Damage > 0)
                                PlayLastHitDamageAnimation(targetSlot);
							AddResultTask(this.triggerResult.regulate);

							// effect
							if (doesPlayHitEffect)
								EffectTool.PlayOnce(prefab["Hit"].Prefab, targeting, targetSlot.Center.rotation).GetOrAddComponent<SortingGroup>().sortingOrder = 1;

							// damage
							CharacterPlayDamaged(targetSlot.Character, msg.Trigger.HitData, null);
						});
					}
                }
            }
        }

        #endregion

        #region Black Widow - 전장 조작

        private void ScarletWidowTriggerPlay(float delaySec, Action cbOnSuccess)
        {
            var msg = BlackWidowDiscardTriggerMessage.Capsulize(this.triggerResult.callee);
            var prefab = ResourceManager.GetTriggerPrefabPool("BlackWidow");

            StartCoroutine(Corou());

			/// private section .. role by role

			IEnumerator Corou()
			{
				// The effect anchor is the sender's hand center, pulled 1.3 units toward negative
				// z.
				var handPos = GetPlayerHandCenterPosition(msg.From) + new Vector3(0, 0, -1.3f);
				// Takes the first slot in the player's hand that has no character; Find returns
				// null when no slot is empty, and oppHand is then null.
				var oppHand = GetPlayerHand().AsReadOnlyList().Find(slot => slot.Character.IsNull())?.transform;

                // The start effect is spawned on the sender and then moved to the hand anchor.
                var effect = PlayTriggerPrefab(msg.From, prefab["Start"], null);
                effect.transform.position = handPos;

                yield return new WaitForSeconds(delaySec);

				// The extra projectile toward the empty hand slot fires only when the trigger
				// comes from this client's own player and an empty slot exists.
				if (msg.IsFromMyPlayer && oppHand != null) {
					FireScreenProjectile(handPos, oppHand.position, prefab["Projectile"]);
                }
				// One projectile flies from the hand anchor to each target card.
				foreach (var card in msg.TargetCards) {
					FireScreenProjectile(handPos, card.position, prefab["Projectile"]);
				}

				// The spark and card effects play right after the projectiles are fired, in the
				// same frame, without waiting for them to arrive.
				foreach (var card in msg.TargetCards) {
					EffectTool.PlayOnce(prefab["CardSpark"].Prefab, card);
					EffectTool.PlayOnce(prefab["CardEffect"].Prefab, card);
				}
			}
		}

        #endregion

        private void XenomorphTriggerPlay(float delaySec, Action cbOnSuccess)
        {
            var msg = SupressiveFireTriggerMessage.Capsulize(this.triggerResult.callee);
            var prefab = ResourceManager.GetTriggerPrefabPool("Xenomorph");

            StartCoroutine(Corou());

			/// private section .. role by role

            IEnumerator Corou()
            {
                const float timeUnit = 0.08f;

                // The aim and shots are centred on the second target, so this method expects at
                // least two targets.
                var centerTarget = msg.Targets[1].transform;
                var hitData = msg.Trigger.HitData;

                PlayTriggerPrefab(centerTarget, prefab["Aim"]);

                yield return new WaitForSeconds(delaySec);

                {
                    // Two Shot effects are fired timeUnit (0.08 s) apart. The first shot's angles
                    // are read before clearTrailRenderer and are then written back with the z
                    // angle overridden to 90.
                    var fx = PlayTriggerPrefab(centerTarget, prefab["Shot"]);
                    var angle = fx.transform.localEulerAngles;

#pragma warning disable CS0618 // 형식 또는 멤버는 사용되지 않습니다.
                    clearTrailRenderer(fx);
#pragma warning restore CS0618 // 형식 또는 멤버는 사용되지 않습니다.
                    fx.transform.localEulerAngles = angle.OverrideZ(90);
                }

                // Damage lands delaySec plus 2 × 0.08 s after the aim effect appears.
                yield return new WaitForSeconds(timeUnit);

                {
                    var fx = PlayTriggerPrefab(centerTarget, prefab["Shot"]);
                    var angle = fx.transform.localEulerAngles;

#pragma warning disable CS0618 // 형식 또는 멤버는 사용되지 않습니다.
                    clearTrailRenderer(fx);
#pragma warning restore CS0618 // 형식 또는 멤버는 사용되지 않습니다.

                    fx.transform.localEulerAngles = angle.OverrideZ(90);
                }

                yield return new WaitForSeconds(timeUnit);

                foreach (var targetSlot in msg.Targets) {
                    // Every target takes damage in the same frame, using the trigger's shared hit
                    // data.
                    CharacterPlayDamaged(targetSlot.Character, hitData);
                }
			}
		}

        #region Tony Stark - 프레임 변경

        // 대상 카드의 프레임을 바꿈
        private void ManOfIronTriggerPlay(float delaySec, Action cbOnSuccess)
		{
			var msg = TonyStarkTransformTriggerMessage.Capsulize(this.triggerResult.callee);
			var prefab = ResourceManager.GetTriggerPrefabPool("TonyStark");

            // The setter's trigger card gives the character whose billboard is later swapped.
            var fromSlot = msg.Setter.GetSpawnedTriggerCards()[msg.Trigger.InstanceId];
            var fromCharacter = fromSlot.Character;

            StartCoroutine(Corou());

			/// private section .. role by role

			IEnumerator Corou()
			{
                // 돌아가는 부분 준비
                Vector3 targetingNull = GetPivotPositionAt(fromCharacter.BillboardTransform, prefab["Pivot"]);
                // 돌아가는 부분 시작
                PlayTriggerPrefab(fromCharacter, prefab["Start"]);

                // Each target sends SlotShardCount[slot] energy pieces toward the pivot on the
                // setter's billboard. For example, a count of 3 fires three projectiles from that
                // slot, and a count of 0 fires none.
                foreach (var item in msg.Targets) {
                    var shardCount = msg.SlotShardCount[item.SlotEnum];
                    for (int i = 0; i < shardCount; i++) {
                        var prjtl = ProjectileFactory.CreateProjectile(ProjectileType.EnergyPiece, prefab["Piece"].Prefab);
                        ProcessColorVariation(prjtl.GameObject, prefab["Piece"]);
                        prjtl.Fire(item.transform.position, targetingNull);
                    }
                }

                // 앞서 조각 나감과 동시에..
				// 회전후 swap

				yield return new WaitForSeconds(delaySec);
				{
					Debug.Log("Swapping : Origin : " + msg.OriginName + " Target : " + msg.TargetName);
					// Both billboard sprites are loaded, the origin and target, so the change
					// effect can show one turning into the other.
					var loadedOrigin = AssetBundleManager.LoadCardAsset<Sprite>(msg.OriginName, "billboard");
					var image = fromCharacter.FigureImageTransform.GetComponent<Image>();
					var glow = fromCharacter.BillboardTransform.FindChildByName<Image>("Glow");

					var loadedTarget = AssetBundleManager.LoadCardAsset<Sprite>(msg.TargetName, "billboard");

					var effect = PlayTriggerPrefab(msg.From, prefab["Change"]);
					var originImageSet = effect.FindChildByName("OriginImageSet")
						.GetComponent<MainTextureTargetContainer>();
					var targetImageSet = effect.FindChildByName("TargetImageSet")
						.GetComponent<MainTextureTargetContainer>();
					originImageSet.Apply(loadedOrigin);
					targetImageSet.Apply(loadedTarget);
					var director = effect.GetComponent<PlayableDirectorHelper>();
					// These actions are stored under the names "ImageOff" and "ImageOn" in the
					// change effect's director. ImageOff hides the figure and puts the target
					// sprite on the glow, and ImageOn shows the figure again with the target
					// sprite.
					director.ActionPool["ImageOff"] = duration => {
						image.SetActive(false);
						glow.sprite = loadedTarget;
					};
					director.ActionPool["ImageOn"] = duration => {
						image.SetActive(true);
						image.sprite = loadedTarget;
					};
				}
			}
		}

		#endregion

		#region Doctor Strange - 운석

		private void EvilWizardTriggerPlay(float delaySec, Action cbOnSuccess)
		{
			var msg = MeteorStrikeTriggerMessage_Remake.Capsulize(this.triggerResult.callee);
			var timing = Timings["Timeline"];
			var easing = Easings["MeteorMove"];

            StartCoroutine(Corou());

			/// private section .. role by role

			IEnumerator Corou()
			{
				// No meteor is spawned until delaySec has passed.
				yield return new WaitForSeconds(delaySec);
				// 타겟 득
				IxmeZa.ListEx.Shuffle(msg.Targets);
				{
					var seq = DOTween.Sequence();

					// Impacts fall within a third of the slot size on each side of its center,
					// about ±0.45 on x and ±0.453 on z.
					Vector2 slotSize = new Vector2(1.35f, 1.36f);

					Action<Slot> makeMeteorStrikeOnSection = slot => {
						// Only slots listed in LastHitSlots get the bubble damage animation when
						// their meteor explodes.
						var last = msg.LastHitSlots.Exists(ihs => ihs == slot);

						// move
						{
							var pos = slot.transform.position;
							var x = UnityEngine.Random.Range(pos.x - (slotSize.x / 3.0f), pos.x + (slotSize.x / 3.0f));
							var z = UnityEngine.Random.Range(pos.z - (slotSize.y / 3.0f), pos.z + (slotSize.y / 3.0f));

							// Impacts sit on the ground plane (y = 0), and each meteor starts
							// offset by (1.7, 4.5, 3.2), so all meteors fall along the same
							// diagonal.
							var toPos = new Vector3(x, 0.0f, z);
							var fromPos = toPos + new Vector3(1.7f, 4.5f, 3.2f);

							var meteor = EffectPrefabPool.Spawn("Prefabs/FX/Fx_Duel_Meteorite", this.Root);
							meteor.transform.position = fromPos;
							meteor.transform.LookAt(fromPos);

							var controller = meteor.GetComponent<ProjectileController>();

							SoundModule.PlayTagSound(meteor);

							// On landing, the projectile controller completes, and the explosion
							// effect plays at the impact point.
							var tween = meteor.transform.DOMove(toPos, timing["MoveDuration"])
								.SetEase(easing["MoveEasing"])
								.OnComplete(() => {
									controller.CompleteAction();
									EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Meteorite_Boom_Root", toPos, Quaternion.identity);

									// 폭발과 함께 bubble ダメージ연출
									if (doesPlayHitEffect && last)
										PlayLastHitDamageAnimation(slot);
								});
						}
					};

					// Because the targets were shuffled, meteors drop in random order, spaced by
					// EachMeteorDelay. With three targets and a delay of 0.2, they spawn at 0, 0.2
					// and 0.4 s after the sequence starts.
					foreach (var slot in msg.Targets) {
						// interval
						seq.AppendCallbackFix(() => {
							makeMeteorStrikeOnSection(slot);
						});
						seq.AppendIntervalFix(timing["EachMeteorDelay"]);
					}
				}

				// damage도 반영시킨당
				var spArray = GetCharacterFromTargetSlots(msg.Targets);
				// Damage is applied as soon as the sequence is built, because the coroutine does
				// not wait for the meteors to land.
				foreach (var sp in spArray) {
					CharacterPlayDamaged(sp, msg.Trigger.HitData);
				}
			}
		}

		#endregion

		/// <summary>
		/// No coroutine is used here, so everything below runs at once, and delaySec has no effect.
		/// </summary>
		private void CreateNewTriggerPlay(float delaySec, Action cbOnSuccess)
		{
			var msg = TriggerBroadcastMessage.Capsulize(this.triggerResult.callee);
            Debug.LogFormat("[CreateNewTriggerPlay] ~ Msg : {0}", msg);

            // Regulate is queued once, before any trigger is activated.
            AddResultTask(this.triggerResult.regulate);
            //활성화 처리 - ㅋ
            foreach (var item in msg.Triggers) {
                // Entries with no character are skipped, so only present characters are activated.
                if (item.Character == null) {
                    continue;
                }

                // The controller is activated with the trigger id first, and only then is its
                // instance id set from the message.
                item.Character.CharacterController.OnTriggerActivate(item.TriggerId, false);
                item.Character.CharacterController.InstanceId = item.InstanceId;

				PlayCharacterTriggerActive(item.Character);
            }
        }

    }
}
