using System.Collections.Generic;
using System.Linq;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	/// <summary>
	/// <para>This class inherits from TriggerShotModuleBase.</para>
	/// <para>This class is a heavily character's special trigger.</para>
	/// <para>Please take care of variable hierarchy, because TriggerShotModule and boss character TriggerShotModule are extremely vulnerable!</para>
	/// <para>The variables declared in the base is a list of variables that are also used by the boss character.</para>
	/// <para>Variables used only by some heavy characters are declared in the declared TriggerShotModule.</para>
	/// </summary>
	internal partial class TriggerShotModule : TriggerShotModuleBase
	{
		/// <summary>
		/// Handles the broken effect of Kill monger.
		/// </summary>
		[Handler]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnHandle(KillMongerCombatMessage msg)
		{
			var prefab = msg.Data.Prefab;
			var attackerPos = msg.From.transform.position;
			var targetPos = msg.TargetPosition;

			// Each of the three tables maps an attacker-to-target angle in 45-degree steps to one
			// rotation component of the slash. The 360 key repeats the 0 entry so that an angle
			// near a full turn still has an upper neighbour to take its value from.
			var shiftZSlashA = new Dictionary<int, float>() { { 0, 175.0f }, { 45, 9.0f }, { 90, 3.5f }, { 135, 181.0f }, { 180, 187.0f }, { 225, 178.0f }, { 270, -2.5f }, { 315, 175.0f }, { 360, 175.0f } };
			var shiftZSlashB = new Dictionary<int, float>() { { 0, 3.0f }, { 45, -190.0f }, { 90, 186.0f }, { 135, 4.2f }, { 180, 3.6f }, { 225, -11.0f }, { 270, 174.0f }, { 315, 3.0f }, { 360, 3.0f } };
			var shiftZOffEffect = new Dictionary<int, float>() { { 0, 92.0f }, { 45, 293.0f }, { 90, -15.0f }, { 135, -178.0f }, { 180, -122.0f }, { 225, -40.0f }, { 270, 143.0f }, { 315, 0.0f }, { 360, 92.0f } };

			// The same lookup function serves all three tables. Only the table passed in changes,
			// so the X, Y and Z components are read at one common angle.
			var shiftZ = new System.Func<float, Dictionary<int, float>, float>(ShiftDegreeByOrigin);

			
			var angle = CalculateXZPlaneAngle(attackerPos, targetPos);
			// The three components come from three separate tables, so the slash's rotation
			// follows the attack direction on every axis together. A new angle step must be added
			// to all three tables at once.
			var slashedEulerAngle = new Vector3(shiftZ(angle, shiftZSlashA), shiftZ(angle, shiftZSlashB), shiftZ(angle, shiftZOffEffect));

			var go = PlayTriggerPrefab(msg.From, prefab["Slash"]);
			var slash = go.FindChildByName("Slash_Rot");
			// The rotation is set on the "Slash_Rot" child, not on the spawned root. This leaves
			// the root placed where PlayTriggerPrefab put it.
			slash.transform.localEulerAngles = slashedEulerAngle;
		}

		/// <summary>
		/// Handles the broken effect of Black Panther character.
		/// </summary>
		[Handler]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnHandle(BlackPantherClawCombatMessage msg)
		{
			var prefab = msg.Data.Prefab;
			var attackerPos = msg.From.transform.position;
			var targetPos = msg.TargetPosition;

			var go = PlayTriggerPrefab(msg.From, prefab["Slash"]);
			var slash = go.transform.FindChildByName("Slash_Rot");
			var angle = CalculateXZPlaneAngle(attackerPos, targetPos);

		    // Only two fixed poses are used here: angles below 150 take the first pose, and 150 or
		    // above take the second. An angle of exactly 150 takes the second pose.
		    if (angle < 150)
		    {
		        slash.transform.localPosition = new Vector3(0.11f, -0.21f, 0.13f);
                slash.transform.localEulerAngles = new Vector3(131.0f, 58.0f, -151.0f);
		    }
		    else
		    {
                slash.transform.localPosition = new Vector3(-0.11f, -0.14f, 0.12f);
                slash.transform.localEulerAngles = new Vector3(173.0f, 131.0f, -108.0f);
		    }
		}


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		BattlefieldBoard GetBattlefieldBoard(PlayerNo playerNo) => (DuelSceneMainModule.MyPlayerNo == playerNo) ? DuelSceneMainModule.MyPlayerHUD : DuelSceneMainModule.OpponentPlayerHUD;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void FireResourceToBoard(SetPlayerResourceCount execution, PlayerNo playerNo, Vector3 startPosition)
		{
			// The board that is updated belongs to playerNo, not to the local player. An
			// opponent's gain therefore updates the opponent's board.
			var hud = GetBattlefieldBoard(playerNo);

			// Only the Duration of this data is read. It sets how long the board waits before its
			// count changes.
			var projData = DefaultProjectileData.GetData(ProjectileType.OnScreen, false);

			// The flag is copied before the sequence is built, so the callback reads the value the
			// execution had at this moment.
			bool isMuted = execution.IsMuteGetResourceVoice;

			// Sequence
			var seq = DOTween.Sequence();
			// The sound plays at the start of the sequence. The count then changes only after the
			// projectile's flight time, so the number updates when the piece arrives.
			seq.AppendCallbackFix(() =>
			{
				if (isMuted == false)
					hud.PlayResourcesVoice(execution.ResultResourceCount, execution.ChangeResourceCount);
			});
			seq.AppendIntervalFix(projData.Duration);
			// Both the final count and the change are passed, so the board can show the result and
			// the amount gained.
			seq.Append(hud.SetResource(execution.ResultResourceCount, execution.ChangeResourceCount));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void FireScreenProjectile(Vector3 startPosition, Vector3 endPosition, TriggerPrefab projectilePrefab = null)
		{
			// With no prefab given, the default slot resource piece is used, and no colour
			// variation is applied to it.
			string projectilePrefabName = (projectilePrefab != null) ? projectilePrefab.Prefab : "Prefabs/FX/Fx_Duel_SlotResource_Piece";

			OnScreenProjectile resourcePiece = (OnScreenProjectile)ProjectileFactory.CreateProjectile(ProjectileType.OnScreen, projectilePrefabName);
			if (projectilePrefab != null)
			{
				ProcessColorVariation(resourcePiece.GameObject, projectilePrefab);
			}
			resourcePiece.Fire(FrontLayerCanvas, startPosition, endPosition, null);
		}

		/// <summary>
		/// Handles the trigger effect of Rhino.
		/// </summary>
		[Handler]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnHandle(RhinoTriggerMessage_Remake msg)
		{
			var character = msg.From.Character;
			var timing = msg.Timing;
			var prefab = msg.Prefab;

			IxmeZa.DOVirtualEx.DelayedCallFix(timing["RhinoEffectStartTime"], () => PlayTriggerPrefab(character, prefab["Shoot"]));

			IxmeZa.DOVirtualEx.DelayedCallFix(timing["SpeedlineStartTime"], () => PlayTriggerPrefab(character, prefab["Speedline"]));
		}

		/// <summary>
		/// Handles the broken effect of Korath.
		/// </summary>
		[Handler]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnHandle(BreakSlotTriggerMessage msg)
		{
			var prefab = msg.Trigger.TriggerPrefab;

			GameObject go = null;
			foreach (var target in msg.Targets)
			{
				// Each target gets two effects. Only the second one is kept in go, and its scale
				// and parent are reset.
				PlayTriggerPrefab(target, prefab["SlotBreak"]);
				go = PlayTriggerPrefab(target, prefab["SlotBreak2"]);

				// The scale is reset before reparenting to Root, so the effect does not carry the
				// target's scale.
				go.transform.localScale = Vector3.one;
				go.transform.SetParent(Root);
			}
		}

		/// <summary>
		/// Handles the trigger effect of Clea.
		/// </summary>
		[Handler]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnHandle(CleaShieldStartTriggerMessage msg)
		{
			var timing = msg.Trigger.TriggerTiming;
			var prefab = msg.Trigger.TriggerPrefab;

			IxmeZa.DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => PlayTriggerPrefab(msg.From, prefab["Use"]));
		}

		/// <summary>
		/// Handles the trigger effect of Clea.
		/// </summary>
		[Handler]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnHandle(CleaShieldShotMessage msg)
		{
			var prefab = msg.Trigger.TriggerPrefab;
			foreach (var target in msg.Targets)
			{
				{
					var conditionID = msg.ConditionID;
					var cardId = -1;
					// A target with no character gets no shield and no removal callback. cardId
					// then keeps its value of -1, which is never used.
					if (target.Character != null)
					{
						cardId = target.Character.Card.CardId;
						// If this condition is already registered for the card, the target is
						// skipped. This keeps a second shield and a second removal callback from
						// being attached to one card.
						if (ConditionPresentation.IsRegisteredCharacterCondition(conditionID, cardId) == true) continue;

						var go = PlayTriggerPrefab(target, prefab["Shield"]);
						var helper = go.GetComponent<PlayableDirectorHelper>();

						// The shield plays until the condition is removed. The registered callback
						// stops it at that point.
						System.Action onRemove = () => helper.Stop();
						ConditionPresentation.SetOnRemoveCharacterCondition(conditionID, cardId, onRemove);
					}
				}
			}
		}

		/// <summary>
		/// Handles the trigger effect of Doctor Strange.
		/// </summary>
		[Handler]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnHandle(DoctorStrangeShieldStartTriggerMessage msg)
		{
			var timing = msg.Trigger.TriggerTiming;
			var prefab = msg.Trigger.TriggerPrefab;

			IxmeZa.DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => PlayTriggerPrefab(msg.From, prefab["Use"]));
		}

		/// <summary>
		/// Handles the trigger effect of Doctor Strange.
		/// </summary>
		[Handler]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnHandle(DoctorStrangeShieldMessage msg)
		{
			var prefab = msg.Trigger.TriggerPrefab;

			foreach (var target in msg.Targets)
			{
				var conditionID = msg.ConditionID;
				var cardId = -1;
				// This handler follows the same rules as Clea's shield. Targets without a
				// character are skipped before any registration.
				if (target.Character == null) continue;
				{
					cardId = target.Character.Card.CardId;
					if (ConditionPresentation.IsRegisteredCharacterCondition(conditionID, cardId) == true) continue;

					var go = PlayTriggerPrefab(target, prefab["Shield"]);
					var helper = go.GetComponent<PlayableDirectorHelper>();

					System.Action onRemove = () => helper.Stop();
					ConditionPresentation.SetOnRemoveCharacterCondition(conditionID, cardId, onRemove);
				}
			}
		}
		
		/// <summary>
		/// Handles the trigger effect of Valkyrie.
		/// </summary>
		[Handler]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnHandle(ValkyrieTriggerMessage msg)
		{
			var timing = msg.Trigger.TriggerTiming;
			var prefab = msg.Trigger.TriggerPrefab;

			IxmeZa.DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => PlayTriggerPrefab(msg.From, prefab["Use"]));

			IxmeZa.DOVirtualEx.DelayedCallFix(timing["ShieldStartTime"], () => PlayTriggerPrefab(msg.From, prefab["Shoot"]));
		}

		/// <summary>
		/// Handles the trigger effect of Baron Mordo.
		/// </summary>
		[Handler]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnHandle(BaronMordoTriggerMessage_Remake msg)
		{
			var timing = msg.Timing;
			var prefab = msg.Prefab;

			IxmeZa.DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => PlayTriggerPrefab(msg.From, prefab["Enterance"]));

			IxmeZa.DOVirtualEx.DelayedCallFix(timing["ShootStartTime"], () => PlayTriggerPrefab(msg.From, prefab["Shoot"]));
		}

		/// <summary>
		/// Handles the trigger effect of Clea and Spider-Man.
		/// </summary>
		[Handler]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnHandle(SimpleHealTriggerMessage msg)
		{
			var timing = msg.Trigger.TriggerTiming;
			var prefab = msg.Trigger.TriggerPrefab;

			IxmeZa.DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => PlayTriggerPrefab(msg.From, prefab["Use"]));
		}
		
		/// <summary>
		/// Handles the trigger effect of Khonshu.
		/// </summary>
		[Handler]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnHandle(GatherResourceFromMySlot msg)
		{
			var timing = msg.Trigger.TriggerTiming;

			IxmeZa.DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () => {
				// Only the first target's position is passed, so msg.Targets must hold at least
				// one entry when the delay ends. FireResourceToBoard does not use this start
				// position.
				FireResourceToBoard(msg.SetPlayerResourceCount, msg.From.PlayerNo, msg.Targets[0].transform.position);
			});
		}

#if TRIGGERSHOTMODULE_OTHER_MODEL // Left out: moves the card through execution positions (PositionSlotBefore/PositionHandAfter/PositionDiscardAfter) and Slot.IsHand that this model's SetPlayerResourceCount and Slot do not hold.
		/// <summary>
		/// Handles the trigger effect of War Machine.
		/// </summary>
		[Handler]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnHandle(GatherResourceFromTargetSlots msg)
		{
			var timing = msg.Trigger.TriggerTiming;
			var prefab = msg.Trigger.TriggerPrefab;

			CharacterPresentation character = msg.From.Character;

			// The handler returns here before any delayed call is scheduled, so nothing is shown
			// for a source with no character.
			if (character == null)
				return;

			// The pivot is read from the character after the null check above.
			var pivotPos = GetPivotPositionAt(character.BillboardTransform, prefab["Pivot"]);

			// Shoot!!!
			IxmeZa.DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
			{
				PlayTriggerPrefab(character, prefab["Shoot"]);
			});

			IxmeZa.DOVirtualEx.DelayedCallFix(timing["ToHandStartTime"], () =>
			{
				// The piece flies from the slot's earlier position to the pivot near the
				// character. A later call sends it on to its destination.
				FireScreenProjectile(msg.Execution.PositionSlotBefore.transform.position, pivotPos, prefab["Projectile"]);
			});

			//다음 화이트
			IxmeZa.DOVirtualEx.DelayedCallFix(
				timing["SecondWhiteStartTime"],
				() => PlayTriggerPrefab(character, prefab["Shoot"])
				);


			IxmeZa.DOVirtualEx.DelayedCallFix(timing["ToBoardStartTime"], () =>
			{
				// The destination is chosen when the delay ends, not when the message arrives. A
				// source in hand sends the piece to the hand position, and any other source sends
				// it to the discard position.
				FireScreenProjectile(pivotPos, msg.From.IsHand ? msg.Execution.PositionHandAfter.transform.position : msg.Execution.PositionDiscardAfter.transform.position, prefab["Projectile"]);
				
			}
			);

		}
#endif

		/// <summary>
		/// Handles the trigger effect of Baron Zemo.
		/// </summary>
		[Handler]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnHandle(BaronZemoBreakSlotTriggerMessage msg)
		{
			var timing = msg.Trigger.TriggerTiming;
			var prefab = msg.Trigger.TriggerPrefab;
			
			IxmeZa.DOVirtualEx.DelayedCallFix(timing["EffectExplosionStartTime"], () => PlayTriggerPrefab(msg.From, prefab["Explosion"]));

			IxmeZa.DOVirtualEx.DelayedCallFix(timing["EffectSlotBreakStartTime"], () =>
			{
				// Every target's slot-break effect starts at the same moment, after the
				// explosion's own delay.
				foreach (var target in msg.Targets)
				{
					PlayTriggerPrefab(target, prefab["SlotBreak"]);
				}
			});
		}
		
		/// <summary>
		/// Handles the trigger effect of Night Nurse.
		/// </summary>
		[Handler]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnHandle(NightNurseHealNearbyTriggerMessage msg)
		{
			var timing = msg.Trigger.TriggerTiming;
			var prefab = msg.Trigger.TriggerPrefab;

			IxmeZa.DOVirtualEx.DelayedCallFix(timing["EffectStartTime"], () =>
			{
				foreach (var target in msg.Targets)
				{
					PlayTriggerPrefab(target, prefab["Use"]);
				}
			});
		}

		/// <summary>
		/// Handles the trigger effect of black panther.
		/// </summary>
		[Handler]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnHandle(BlackPanterStartReflectionMessage msg)
		{
			var prefab = msg.Trigger.TriggerPrefab;

			var reflection = PlayTriggerPrefab(msg.From, prefab["Reflection"]);
			// The helper is handed to BlackPantherEndPresentation so that the reflection effect
			// can be ended later, rather than here.
			var reflectionHelper = reflection.GetComponent<PlayableDirectorHelper>();

			// 종료 시키다
			Chore.Execute<PlayableDirectorHelper>(BlackPantherEndPresentation, reflectionHelper);
		}

		// The reflection stays until the reflected attack lands, then its director is destroyed.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		System.Collections.IEnumerator BlackPantherEndPresentation(PlayableDirectorHelper helper)
		{
			yield return WaitFor.Message<BlackPantherReflectAttackTriggerMessage>(null);
			ZenviRen.CommonTools.DirectorTool.Destroy(helper.gameObject);
		}
	}
}
